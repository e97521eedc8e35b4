namespace SelleVan
{
    /// <summary>
    /// Implemented by a page that owns the toolbar: it gives each button's first state and handles
    /// clicks.
    /// </summary>
    public interface IToolBarHelper
    {
        /// <summary>
        /// 查询按钮初始时一般状态
        /// </summary>
        /// <param name="buttonId">要查询的按钮ID</param>
        /// <param name="isShow">是否隐藏按钮</param>
        /// <param name="isEnable">是否激活按钮</param>
        void GetButtonDefaultStatus(ToolBarButtonId buttonId,
                                    out bool isShow,
                                    out bool isEnable);

        /// <summary>
        /// 处理被点击的按钮
        /// </summary>
        /// <param name="buttonId">被点击的按钮的ID</param>
        void DoButtonClick(ToolBarButtonId buttonId);
    }
}
