/*
 * An editable zoom box that accepts only digits, whether typed or pasted, and reads its text as a
 * whole percentage. With the drop-down closed, Up and Down step the value by one; with it open,
 * they select a listed value above or below it. The text binding is pushed to its source on Enter,
 * on focus loss and after a closed-list arrow step. Escape reloads the text from the source.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;

namespace ElleLix.Visualization.Layout.View
{
	[ExcludeFromCodeCoverage]
	internal sealed class ZoomComboBox : ComboBox
	{
		public ZoomComboBox()
		{
			// Pasting does not raise text input, so it needs its own filter.
			this.AddHandler(DataObject.PastingEvent, new DataObjectPastingEventHandler(OnPasting));
		}

		protected override void OnPreviewTextInput(TextCompositionEventArgs e)
		{
			base.OnPreviewTextInput(e);

			// We only allow numbers to be entered.
			if (!e.Text.All(Char.IsDigit))
			{
				e.Handled = true;
			}
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			// Ideally, we could add Key.Up/Key.Down in OnPreviewTextInput as part of the
			// e.Text check.  Unfortunately, this properly isn't set for up/down arrow key.
			if (((e.Key == Key.Up) || (e.Key == Key.Down)) && !this.IsDropDownOpen)
			{
				int value;

				if (!ParseZoomTextToInt(this.Text, out value))
				{
					return;
				}

				value += (e.Key == Key.Up) ? 1 : -1;
				// For example, "100 %" and Up give 101, written back as "101 %" using the
				// culture's percent symbol.
				this.Text = string.Format("{0} {1}", value, CultureInfo.CurrentCulture.NumberFormat.PercentSymbol);

				// Pushes the stepped value at once instead of waiting for Enter or focus loss.
				BindingExpression expression = this.GetBindingExpression(TextProperty);
				if(expression != null)
				{
					expression.UpdateSource();
				}

				e.Handled = true;
			}
			else if (((e.Key == Key.Up) || (e.Key == Key.Down)) && IsDropDownOpen)
			{
				int curValue;

				if (!ParseZoomTextToInt(this.Text, out curValue))
				{
					return;
				}

				string nextItem = null;
				if (e.Key == Key.Up)
				{
					// The loop does not stop at a match, so nextItem ends as the matching item
					// with the highest index.
					for (int i = 0; i < this.Items.Count; i++)
					{
						int itemValue;
						if (ParseZoomTextToInt(this.Items[i].ToString(), out itemValue) && (itemValue > curValue))
						{
							nextItem = this.Items[i].ToString();
						}
					}
				}
				else
				{
					// Running backwards, nextItem ends as the matching item with the lowest index.
					for (int i = this.Items.Count - 1; i >= 0; i--)
					{
						int itemValue;
						if (ParseZoomTextToInt(this.Items[i].ToString(), out itemValue) && (itemValue < curValue))
						{
							nextItem = this.Items[i].ToString();
						}
					}
				}

				if (nextItem != null)
				{
					this.SelectedItem = nextItem;
				}

				e.Handled = true;
			}
			else
			{
				// Space is swallowed; other keys pass on unhandled.
				e.Handled = (e.Key == Key.Space);
			}
		}

		protected override void OnKeyUp(KeyEventArgs e)
		{
			base.OnKeyUp(e);

			BindingExpression expression = this.GetBindingExpression(TextProperty);
			if (expression == null)
			{
				return;
			}

			if ((e.Key == Key.Enter) || (e.Key == Key.Return))
			{
				expression.UpdateSource();
			}

			if (e.Key == Key.Escape)
			{
				expression.UpdateTarget();
			}
		}

		protected override void OnLostFocus(RoutedEventArgs e)
		{
			base.OnLostFocus(e);

			BindingExpression expression = this.GetBindingExpression(TextProperty);
			if (expression != null)
			{
				expression.UpdateSource();
			}
		}

		/// <summary>
		/// Cuts the text at the percent symbol and trims it. NumberStyles.None then rejects signs,
		/// separators and spaces, so "150 %" parses as 150 while "-5" or "1,500" fail.
		/// </summary>
		private static bool ParseZoomTextToInt(string text, out int value)
		{
			// Remove the trailing "%" before parsing the text.
			int percentIndex = text.IndexOf(CultureInfo.CurrentCulture.NumberFormat.PercentSymbol, StringComparison.OrdinalIgnoreCase);
			if (percentIndex != -1)
			{
				text = text.Substring(0, percentIndex);
			}

			return int.TryParse(text.Trim(), NumberStyles.None, CultureInfo.CurrentCulture, out value);
		}

		private static void OnPasting(object sender, DataObjectPastingEventArgs e)
		{
			// Only allow digit text to be pasted into the control.
			String text = e.SourceDataObject.GetData(DataFormats.Text) as string;
			if (text == null)
			{
				return;
			}

			// For example, "12a3" is replaced by "123"; text that is already all digits is pasted
			// as it is.
			string digitsOnlyText = new string(text.Where(Char.IsDigit).ToArray());
			if (text.Length != digitsOnlyText.Length)
			{
				e.DataObject = new DataObject(DataFormats.Text, digitsOnlyText);
			}
		}
	}
}
