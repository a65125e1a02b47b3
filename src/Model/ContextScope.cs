namespace ElleLix.Visualization.Layout.Model
{
    /// <summary>
    /// Represents the scope of a context.
    /// </summary>
    /// <seealso cref="IContextContainer"/>
    public enum ContextScope
    {
        /// <summary>
        /// Context applies to the application, i.e. globally.
        /// </summary>
        Application,

        /// <summary>
        /// Context applies to the workspace that publishes the context.
        /// </summary>
        Workspace,

        /// <summary>
        /// Context applies to the pane that publishes the context.
        /// </summary>
        Pane,
    }
}
