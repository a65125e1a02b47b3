namespace ElleLix.Visualization.Layout.Model
{
    /// <summary>
    /// Represents the type of a context.
    /// </summary>
    /// <seealso cref="IContextContainer"/>
    public enum ContextType
    {
        /// <summary>
        /// Context cannot be listened to.
        /// </summary>
        None = 0,

        /// <summary>
        /// Context modifies application, workspace or pane in place.
        /// </summary>
        ChangeInternalContent = 1,

        /// <summary>
        /// Context modifies which pane is displayed in the application, or which pane is maximized in the workspace.
        /// </summary>
        ChangeDisplay = 2,

        /// <summary>
        /// Context has both characteristics, <see cref="ChangeInternalContent"/> and <see cref="ChangeDisplay"/>.
        /// </summary>
        Both = ChangeInternalContent | ChangeDisplay,
    }
}
