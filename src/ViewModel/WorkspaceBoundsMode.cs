namespace ElleLix.Visualization.Layout.ViewModel
{
    /// <summary>
    /// Mode in which the bounds for content in a pane-hosted workspaces is computed.
    /// </summary>
    /// <remarks>
    /// This is only of interest in workspaces, because workspaces as content of another host need
    /// a different computation method for their own bounds and for the bounds of all the content
    /// they host.
    /// </remarks>
    public enum WorkspaceBoundsMode
    {
        /// <summary>
        /// The bounds of workspace content are equal to the bounds of the workspace.
        /// </summary>
        /// <remarks>
        /// This bounds mode is generally used in regular workspaces at runtime.
        /// </remarks>
        WorkspaceOnly,

        /// <summary>
        /// The bounds of workspace content are equal to the bounds of the host, i.e. the workspace is ignored.
        /// </summary>
        /// <remarks>
        /// This mode is used in the designer, where all content shares the same designer canvas, hence the host
        /// and not the specific workspace is the only legitimate container.
        /// </remarks>
        HostOnly,

        /// <summary>
        /// Workspace content bounds depend on the setting of the host, and on the workspace for its own bounds.
        /// </summary>
        /// <remarks>
        /// In a workspace that is hosted in a pane, this mode is used because the workspace's lower-level content
        /// must be able to use the bounds of the workspace once it is larger than the available space in the
        /// pane.
        /// </remarks>
        HostAndWorkspace,
    }
}
