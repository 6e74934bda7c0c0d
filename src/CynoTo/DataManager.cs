/*
 * Keeps the selected girl's ID as static state, starting at girl 1.
 */
namespace CynoTo
{
    public static class DataManager
    {
        // 当前选中的妹子
        public static int curGirlID = 1;
    }
}
