// Stand-in for the ElleLix view application (ElleLix.Client.ViewApp), the host program, which is
// not available here. Application stays null until a host sets one.
namespace ElleLix.Client.ViewApp
{
    using System;

    /// <summary>
    /// The host application, which provides services to the views.
    /// </summary>
    public abstract class ViewApplication : IServiceProvider
    {
        /// <summary>
        /// Gets or sets the running application; null when there is no host.
        /// </summary>
        public static ViewApplication Application { get; set; }

        public abstract object GetService(Type serviceType);
    }
}
