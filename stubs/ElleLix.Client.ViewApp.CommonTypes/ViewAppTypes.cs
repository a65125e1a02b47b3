// Stand-in for the ElleLix view application's common types (ElleLix.Client.ViewApp.CommonTypes),
// which are not available here: only the members that the layout library calls. The host
// application implements them.
namespace ElleLix.Client.ViewApp.CommonTypes
{
    using System;

    /// <summary>
    /// Content that tells its host when its scripts may run.
    /// </summary>
    public interface IScriptAware
    {
        event EventHandler ScriptReady;

        void TriggerScriptReady();
    }

    /// <summary>
    /// The host's container of a layout's content; disposed with the layout.
    /// </summary>
    public interface IContentContainer : IDisposable
    {
    }

    /// <summary>
    /// The host's information about a layout's content.
    /// </summary>
    public interface ILayoutContentInfo
    {
        object LayoutNavigationModel { get; }
    }
}
