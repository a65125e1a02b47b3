/*
 * A rubber-band adorner for drawing a zoom rectangle over an element. It uses a zoom cursor and a
 * green dashed pen shared by every instance, and maps to content through the viewport's transform.
 * The dragged end point is clamped to the adorned element's bounds.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;

using ElleLix.Visualization.Client.Common;
using JaldeMex.Common.Util;

namespace ElleLix.Visualization.Layout.View
{
	using ViewModel;

	[ExcludeFromCodeCoverage]
	internal sealed class ZoomBoxAdorner : RubberBandAdorner
	{
		private static readonly Lazy<Cursor> ZoomCursor;

		private static readonly Pen Pen;

		[SuppressMessage("Microsoft.Performance", "CA1810:InitializeReferenceTypeStaticFieldsInline", Justification = "cctor is needed to call Freeze()")]
		static ZoomBoxAdorner()
		{
			// Lazy defers loading the cursor resource until the first adorner is built.
			ZoomBoxAdorner.ZoomCursor = new Lazy<Cursor>(
				() =>
				{
					return typeof(ZoomBoxAdorner).Assembly.GetCursor(@"/Resources/Cursors/ZoomBox.cur");
				});

			Pen = new Pen(new SolidColorBrush(Color.FromRgb(0, 149, 48)), 2) {DashStyle = new DashStyle(new[] {3.0, 3.0}, 0)};
			// Freezing makes the shared pen immutable so all instances can use it, even across
			// threads.
			Pen.Freeze();
		}

		public ZoomBoxAdorner(UIElement adornedElement, IScrollableViewport viewport)
			: base(adornedElement)
		{
			this.Viewport = viewport;
			this.Cursor = ZoomBoxAdorner.ZoomCursor.Value;
			this.Pen2 = Pen;
		}

		public IScrollableViewport Viewport
		{
			get;
			private set;
		}

		public override Transform TransformToContent
		{
			get { return this.Viewport.TransformToContent; }
		}

		protected override Point AdjustEndPoint(Point point)
		{
			AdjustToBounds(ref point, new Rect(this.AdornedElement.RenderSize));
			return point;
		}

		/// <summary>
		/// Clamps each coordinate on its own; with a render size of 200 by 100, (250, -10) becomes
		/// (200, 0).
		/// </summary>
		private static void AdjustToBounds(ref Point endPoint, Rect bounds)
		{
			if (endPoint.Y < bounds.Top)
			{
				endPoint.Y = bounds.Top;
			}

			if (endPoint.Y > bounds.Bottom)
			{
				endPoint.Y = bounds.Bottom;
			}

			if (endPoint.X < bounds.Left)
			{
				endPoint.X = bounds.Left;
			}

			if (endPoint.X > bounds.Right)
			{
				endPoint.X = bounds.Right;
			}
		}
	}
}
