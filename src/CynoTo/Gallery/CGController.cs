/*
 * Shows a gallery entry's images one at a time and lets the player page, zoom and pan them. Init
 * loads the sprites and resets the view. Update reads input every frame: paging swaps sprites, and
 * the wheel or W/S sets a zoom impulse in scrollTimeCounter. FixedUpdate decays that impulse,
 * applies it to the scale, and pans the image toward a smoothed mouse position. Escape or Close
 * hides the object.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DG.Tweening;
using EasyExcelGenerated;

namespace CynoTo.Gallery
{
	public class CGController : MonoBehaviour
	{
		public List<Sprite> sprList = new List<Sprite>();
		public Image img;
		public Image nextImg;
		public DOTweenAnimation closeBtn;
		//图片滚动速度
		public float moveSpeed = 3f;
		public float scrollDamping = 0.5f;
		//图片缩放速度
		public float scrollSpeed = 3.5f;

		int curIndex = 0;
		float width = 960;
		float height = 540;
		[SerializeField]
		float scrollTimeCounter = 0;

		public GameObject tutorial;

		Vector2 startDragPos;
		Vector2 startCGPos;

		Vector2 centerPos;
		void Update()
		{
			Turning();
			Scrolling();
		}

		void FixedUpdate()
		{
			Limiting();
		}

		public void Init(CG cg)
		{
			sprList.Clear();
			if (cg == null)
			{
				return;
			}
			foreach (string item in cg.images)
			{
				sprList.Add(ConfigManager.Instance.GetSprite(item));
			}
			if (cg == null || sprList.Count == 0)
			{
				return;
			}
			curIndex = 0;
			nextImg.gameObject.SetActive(false);
			img.sprite = sprList[0];

			scrollTimeCounter = 0.1f;
			img.transform.localScale = Vector2.one;
			img.transform.localPosition = Vector2.one;

			gameObject.SetActive(true);
			tutorial.SetActive(true);
			closeBtn.DORestartById("FadeOut");
		}

		void Turning()
		{
			if (sprList == null || sprList.Count == 0)
			{
				return;
			}
			if (Input.GetMouseButtonDown(0) || Input.GetKeyDown(KeyCode.RightArrow))
			{
				// Wraps forward, so with 3 images index 2 goes to 0.
				curIndex = (curIndex + 1) % sprList.Count;
				ChangeSprite(curIndex);
			}
			if (Input.GetMouseButtonDown(1) || Input.GetKeyDown(KeyCode.LeftArrow))
			{
				curIndex--;
				if (curIndex < 0)
				{
					curIndex = sprList.Count - 1;
				}
				ChangeSprite(curIndex);
			}
		}

		void ChangeSprite(int index)
		{
			// The outgoing sprite moves to nextImg. Disabling and re-enabling it makes its
			// enable-time components run again on every page turn.
			nextImg.sprite = img.sprite;
			nextImg.gameObject.SetActive(false);
			nextImg.gameObject.SetActive(true);
			img.sprite = sprList[index];
			GameManager.Instance.soundManager.Play("翻页", 0.4f);
		}

		void Scrolling()
		{
			float delta = Input.mouseScrollDelta.y;
			if (delta != 0)
			{
				// The wheel sets the impulse rather than adding to it, so fast scrolling doesn't
				// stack.
				scrollTimeCounter = delta > 0 ? scrollDamping : -scrollDamping;
			}
			if (Input.GetKey(KeyCode.W))
			{
				scrollTimeCounter = 0.5f;
			}
			if (Input.GetKey(KeyCode.S))
			{
				scrollTimeCounter = -0.5f;
			}
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				Close();
			}
		}
		void Limiting()
		{
			// Decays the impulse toward zero. Inside FixedUpdate, Time.deltaTime returns the fixed
			// step.
			scrollTimeCounter = Mathf.Lerp(scrollTimeCounter, 0, Time.deltaTime * 5);

			// Zoom stays between 1 and 2. With impulse 0.5, speed 3.5 and a 0.02 step, the scale
			// grows 0.035 per step.
			img.transform.localScale = Vector3.one * Mathf.Clamp(img.transform.localScale.x + scrollTimeCounter * scrollSpeed * Time.deltaTime, 1, 2);
			Vector2 mouseInput = Input.mousePosition;
			centerPos = Vector2.Lerp(centerPos, mouseInput, Time.deltaTime * moveSpeed);
			float t1 = Mathf.InverseLerp(Screen.width, 0, centerPos.x);
			float t2 = Mathf.InverseLerp(Screen.height, 0, centerPos.y);
			// The pan range grows with zoom. At scale 2, x spans -960 to 960, and a mouse at the
			// left edge (t1 = 1) gives +960. At scale 1 both x and y are 0.
			float x = Mathf.Lerp(-(img.transform.localScale.x - 1) * width, (img.transform.localScale.x - 1) * width, t1);
			float y = Mathf.Lerp(-(img.transform.localScale.y - 1) * height, (img.transform.localScale.y - 1) * height, t2);
			img.transform.localPosition = new Vector2(x, y);
		}

		public void Close()
		{
			gameObject.SetActive(false);
		}


	}
}
