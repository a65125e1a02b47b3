/*
 * A content pane whose controller is created lazily by the controller factory the first time
 * Controller is read. FindNestedPane and VisitCore look into the controller's content only if that
 * controller already exists and its content is a Layout. A pane that has never been shown is
 * therefore treated as having no nested panes. ConvertToMultiContent swaps this pane in its parent
 * for a new multi-content pane.
 */
using System;
using System.Windows;
using ElleLix.Client.CommonTypes;
using ElleLix.Visualization.Client.Common;
using ElleLix.Visualization.Layout.View;
using ElleLix.Visualization.Layout.ViewModel;

namespace ElleLix.Visualization.Layout.Model
{
   /// <summary>
   /// Layout element that represents a content holder for the layout model.
   /// </summary>
   public class ContentPane : ContentPaneBase
   {
      private readonly Lazy<ISingleContentPaneController> controller;

      internal ContentPane()
      {
         // The factory result is cast to ISingleContentPaneController, so any other controller
         // type fails with InvalidCastException on first access.
         controller = new Lazy<ISingleContentPaneController>(
             () => (ISingleContentPaneController)ContentPaneControllerFactory.Instance.Create(this));
         ShowNavigationButtons = true;
      }

      public override IContentPaneController Controller
      {
         get { return controller.Value; }
      }

      public MultiContentPane ConvertToMultiContent(MultiContentPresentationMode mode)
      {
         var pane = new MultiContentPane
         {
            PresentationMode = mode
         };

         // Requires a non-null Parent. The new pane receives only the presentation mode; this
         // pane's name, content and settings are not copied here.
         this.Parent.ReplacePane(this, pane);

         return pane;
      }

      internal override ContentPaneBase FindNestedPane(string name)
      {
         // Checking IsValueCreated avoids building a controller just to search it.
         if (!controller.IsValueCreated)
         {
            return null;
         }

         var layout = controller.Value.Content as Layout;

         return layout?.FindPane(name);
      }

      protected override FrameworkElement CreateViewCore()
      {
         return new ContentPaneView(this) { Padding = Padding };
      }

      protected override void VisitCore<T>(Action<T> visitor, VisitMode mode)
      {
         // Nested layouts are visited only in RecurseAll mode; other modes stop at this pane.
         if (mode == VisitMode.RecurseAll && controller.IsValueCreated)
         {
            var layout = controller.Value.Content as Layout;

            if (layout != null)
            {
               layout.Visit(visitor, mode);
            }
         }
      }
   }
}
