using System;

namespace ElleLix.Visualization.Layout.View
{
	/// <summary>
	/// Specifies the features to enable in a <see cref="ZoomControl"/>
	/// </summary>
	[Flags]
	public enum ZoomControlOptions
	{
		/// <summary>
		/// No features are enabled (not very interesting, but still useful)
		/// </summary>
		None = 0x00,

		/// <summary>
		/// Pan mode is enabled
		/// </summary>
		PanMode = 0x01,

		/// <summary>
		/// ZoomBox is enabled
		/// </summary>
		ZoomBox = 0x02,

		/// <summary>
		/// ZoomSlider is displayed
		/// </summary>
		ZoomSlider = 0x04,

		/// <summary>
		/// ZoomLevel is displayed
		/// </summary>
		ZoomLevel = 0x08,

		/// <summary>
		/// Zoom100 button is displayed
		/// </summary>
		Zoom100 = 0x10,

		/// <summary>
		/// ZoomToFit button is displayed
		/// </summary>
		ZoomToFit = 0x20,

		/// <summary>
		/// The content can be double clicked to toggle between Zoom100 and ZoomToFit
		/// </summary>
		DoubleClickToZoom100 = 0x40
	}
}
