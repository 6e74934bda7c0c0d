/*
 * Exposes the lobby and its girl selector through the static Instance, set in Awake.
 */
using UnityEngine;

namespace CynoTo.Lobby
{
    public class LobbyManager : MonoBehaviour
    {
        public static LobbyManager Instance;

        public GirlSelectorManager girlSelectorManager;

        void Awake()
        {
            Instance = this;
        }
    }
}
