/*
 * An in-place rich-text formula editor is laid over a cell on a Canvas and grows from the cell's
 * bounding box into the space left on the canvas. Setting BoundingBox or WrappedText calls
 * UpdatePosition, which resets the size limits through CalcMaxSizes and places the control with
 * SetPosition. MeasureOverride sizes the control to the document text produced by GetFormattedText
 * and keeps the widest width reached since the control last became visible or hidden. Font,
 * selection, paste and format-dialog requests arrive through static GlobalControlEvents handlers
 * subscribed in the constructor, and resulting fonts are broadcast back through
 * OnFormulaBoxSelectedFontChanged.
 */
using ExcelLibInterop;
using MSAppNS.Utils;
using Spreadsheet.Dialogs;
using Spreadsheet.EventSources;
using Spreadsheet.ViewModels;
using Spreadsheet.ViewModels.Dialogs;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using HorizontalAlignment = System.Windows.HorizontalAlignment;
using MobiSystems.Telemetry;
using Size = System.Windows.Size;

namespace Spreadsheet.Views
{
	public class FormulaBoxInplace : FormulaBoxBase
	{
		/// <summary>
		/// Mirror of BoundingBox, written only by the change callback; it stays Rect.Empty until a
		/// value is first set, so UpdatePosition takes the parked branch before that.
		/// </summary>
		Rect _boundingBox = Rect.Empty;
		/// <summary>
		/// Widest width returned by MeasureOverride since the last visibility change; it is reset
		/// to 0 whenever IsVisibleChanged fires.
		/// </summary>
		double _maxReachedWidth = 0;

		/// <summary>
		/// Affects measure and arrange of this control and its parent, so a new cell rectangle
		/// reruns layout after the callback has repositioned the control.
		/// </summary>
		public static readonly DependencyProperty BoundingBoxProperty =
			DependencyProperty.Register(
			"BoundingBox", typeof(Rect), typeof(FormulaBoxInplace),
			new FrameworkPropertyMetadata(new Rect(0, 0, 0, 0),
				 FrameworkPropertyMetadataOptions.AffectsMeasure |
				 FrameworkPropertyMetadataOptions.AffectsArrange |
				 FrameworkPropertyMetadataOptions.AffectsParentArrange,
				 OnBoundingBoxPropertyChanged));

		/// <summary>
		/// Nullable flag where only true counts as wrapped in CalcMaxSizes; false and null both use
		/// the alignment-based width.
		/// </summary>
		public static readonly DependencyProperty WrappedTextProperty =
			DependencyProperty.Register(
			"WrappedText", typeof(bool?), typeof(FormulaBoxInplace),
			new FrameworkPropertyMetadata(false,
				 FrameworkPropertyMetadataOptions.AffectsMeasure |
				 FrameworkPropertyMetadataOptions.AffectsArrange |
				 FrameworkPropertyMetadataOptions.AffectsParentArrange,
				 OnWrappedTextPropertyChanged));

		public Rect BoundingBox
		{
			get => (Rect)GetValue(BoundingBoxProperty);
			set => SetValue(BoundingBoxProperty, value);
		}

		public bool? WrappedText
		{
			get => (bool?)GetValue(WrappedTextProperty);
			set => SetValue(WrappedTextProperty, value);
		}

		static void OnBoundingBoxPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as FormulaBoxInplace)._boundingBox = (Rect)e.NewValue;
			(d as FormulaBoxInplace).UpdatePosition();
		}

		static void OnWrappedTextPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			(d as FormulaBoxInplace).UpdatePosition();
		}

		/// <summary>
		/// Width and Height are first set to NaN so sizing is not pinned while the limits are
		/// recomputed; MinWidth/MinHeight are one less than the cell but at least 1, e.g. a 64x20
		/// cell gives 63x19.
		/// </summary>
		protected override void UpdatePosition()
		{
			if (!_boundingBox.IsEmpty)
			{
				Width = double.NaN;
				Height = double.NaN;
				MinWidth = Math.Max(1, _boundingBox.Width - 1);
				MinHeight = Math.Max(1, _boundingBox.Height - 1);

				// Must follow the MinWidth assignment, because the wrapped case and the final
				// clamp in CalcMaxSizes read MinWidth.
				CalcMaxSizes();

				// Starts at the cell width; MeasureOverride widens it later when the text needs
				// more room.
				Width = MinWidth;

				SetPosition(_boundingBox.Size);

				BlockFunctionsPopup(false);
				BlockFunctionsArgsPopup(false);
			}
			else
			{
				// An empty box parks the control as a 1x1 element just outside the canvas's
				// top-left corner and blocks both function popups.
				Canvas.SetLeft(this, -2);
				Canvas.SetTop(this, -2);
				MinWidth = 1;
				MinHeight = 1;
				Width = 1;
				Height = 1;

				BlockFunctionsPopup(true);
				BlockFunctionsArgsPopup(true);
			}
		}

		private void CalcMaxSizes()
		{
			// Without a Canvas ancestor the previous MaxWidth/MaxHeight are kept unchanged.
			var canvas = this.FindParent<Canvas>(false);
			if (canvas != null)
			{
				var parentHeightAvailable = canvas.ActualHeight - _boundingBox.Top;
				double parentWidthAvailable = 0;
				// Wrapped text may not grow sideways, so the width limit equals the cell width.
				if (WrappedText == true)
				{
					parentWidthAvailable = this.MinWidth;
				}
				else
				{
					switch (HorizontalContentAlignment)
					{
						case System.Windows.HorizontalAlignment.Left:
							// Left-aligned text grows rightwards: canvas width minus box left
							// minus LeftConstraint, e.g. 800 - 100 - 20 = 680.
							parentWidthAvailable = canvas.ActualWidth - _boundingBox.Left - ViewModelsFactory.DocumentViewModel.LeftConstraint;
							break;
						case System.Windows.HorizontalAlignment.Center:
							// Centered text grows equally both ways, so the limit is twice the
							// smaller side: canvas 800, box left 100 width 60, LeftConstraint 20
							// gives centre 130, min(110, 670) = 110, limit 220.
							parentWidthAvailable = 2 * Math.Min(_boundingBox.Left + BoundingBox.Width / 2 - ViewModelsFactory.DocumentViewModel.LeftConstraint, canvas.ActualWidth - (_boundingBox.Left + BoundingBox.Width / 2));
							break;
						case System.Windows.HorizontalAlignment.Right:
							// Right-aligned text grows leftwards from the box's right edge down to
							// LeftConstraint.
							parentWidthAvailable = _boundingBox.Left + BoundingBox.Width - ViewModelsFactory.DocumentViewModel.LeftConstraint;
							break;
					}
					// Alignments with no case here leave 0, which this raises to MinWidth, as it
					// does for any side narrower than the cell.
					parentWidthAvailable = Math.Max(parentWidthAvailable, MinWidth);
				}

				this.MaxHeight = parentHeightAvailable > 0 ? parentHeightAvailable : 0;
				this.MaxWidth = parentWidthAvailable > 0 ? parentWidthAvailable : 0;
			}
		}

		/// <summary>
		/// The handlers are attached to static events, so each raise reaches this instance.
		/// </summary>
		public FormulaBoxInplace()
		{
			this.IsVisibleChanged += FormulaBoxInplace_IsVisibleChanged;
			GlobalControlEvents.PreFinishedCellEditing += GlobalControlEvents_PreFinishedCellEditing;

			GlobalControlEvents.FormulaBoxFontUpdate += GlobalControlEvents_FormulaBoxFontUpdate;
			GlobalControlEvents.FormulaBoxSelectionChanged += GlobalControlEvents_FormulaBoxSelectionChanged;
			GlobalControlEvents.FormulaBoxRequestFontFormatDialog += OnFormatDialog;
			GlobalControlEvents.FormulaBoxRequestPaste += GlobalControlEvents_FormulaBoxRequestPaste;
		}

		private void GlobalControlEvents_FormulaBoxRequestPaste(object sender, FormulaBoxRequestPasteEventArgs e)
		{
			// _focused is forced to true only for the duration of DoPasteRtf and then restored.
			bool oldFocused = _focused;
			_focused = true;
			DoPasteRtf(e);
			_focused = oldFocused;
		}

		private void GlobalControlEvents_FormulaBoxSelectionChanged(object sender, FormulaBoxSelectionChangedEventArgs e)
		{
			// With a non-empty selection the probe moves one character in, e.g. start 3 and length
			// 2 probe position 4.
			int charPos = e.SelectionStart + ((e.SelectionLength > 0) ? 1 : 0);

			var textRange = MapStringPosToTextRange(charPos, 0);
			// A font stored by SetFontForText takes precedence over the font read at the position;
			// the event is raised only when one of them yields a font.
			var font = GetFontForText() ?? GetFontAtPos(textRange);
			if (font != null)
				GlobalControlEvents.OnFormulaBoxSelectedFontChanged(this, new FormulaBoxSelectedFontChangedEventArgs() { Font = font });
		}

		private void GlobalControlEvents_FormulaBoxFontUpdate(object sender, FormulaBoxFontUpdateEventArgs e)
		{
			// BeginChange/EndChange group all property changes below into one change of the box.
			BeginChange();

			var textRange = MapStringPosToTextRange(e.SelectionStart, e.SelectionLength);

			var font = GetFontForText() ?? GetFontAtPos(textRange);
			switch (e.Operation)
			{
				case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleBold:
					// Toggles start from the stored value, treating null as off, then write the
					// matching WPF value onto the range.
					font.Bold = !(font.Bold ?? false);
					textRange.ApplyPropertyValue(TextElement.FontWeightProperty, font.Bold.Value ? FontWeights.Bold : FontWeights.Normal);
					break;
				case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleItalic:
					font.Italic = !(font.Italic ?? false);
					textRange.ApplyPropertyValue(TextElement.FontStyleProperty, font.Italic.Value ? FontStyles.Italic : FontStyles.Normal);
					break;
				case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.IncreaseFontSize:
					// Sizes step from the current point size, with 11 assumed when unset.
					font.Size = ViewModelsFactory.FontFormatViewModel.GetNextFontSize(font.Size ?? 11);
					// Point size becomes device-independent pixels scaled by Zoom: 11 pt at zoom 1
					// gives 11 * 96 / 72 ≈ 14.67.
					textRange.ApplyPropertyValue(TextElement.FontSizeProperty, Zoom * font.Size * 96 / 72);
					break;
				case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.DecreaseFontSize:
					font.Size = ViewModelsFactory.FontFormatViewModel.GetPreviousFontSize(font.Size ?? 11);
					textRange.ApplyPropertyValue(TextElement.FontSizeProperty, Zoom * font.Size * 96 / 72);
					break;
				case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ChangeFontColor:
					font.Color = e.ColorValue;
					textRange.ApplyPropertyValue(TextElement.ForegroundProperty, new SolidColorBrush((Color)font.Color));
					break;
				case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleUnderline:
					// Single or single-accounting underline switches off, and anything else
					// switches to single; the decoration collection is rebuilt because applying
					// TextDecorations replaces every decoration, so strikethrough is re-added.
					font.UnderlineKind = font.UnderlineKind == EFontUnderline.eUnderlineSingle || font.UnderlineKind == EFontUnderline.eUnderlineSingleAccounting ? EFontUnderline.eUnderlineNone : EFontUnderline.eUnderlineSingle;
					font.Underline = !(font.UnderlineKind == EFontUnderline.eUnderlineNone);

					var decorationsCollectionU = new TextDecorationCollection();
					if (font.UnderlineKind == EFontUnderline.eUnderlineSingle)
						decorationsCollectionU.Add(System.Windows.TextDecorations.Underline);
					if (font.Strikethrough == true)
						decorationsCollectionU.Add(System.Windows.TextDecorations.Strikethrough);
					textRange.ApplyPropertyValue(Inline.TextDecorationsProperty, decorationsCollectionU);
					break;
				case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleDoubleUnderline:
					// Double underline is drawn as Underline plus Baseline, and the accounting
					// variant also toggles off.
					font.UnderlineKind = font.UnderlineKind == EFontUnderline.eUnderlineDouble || font.UnderlineKind == EFontUnderline.eUnderlineDoubleAccounting ? EFontUnderline.eUnderlineNone : EFontUnderline.eUnderlineDouble;
					font.Underline = !(font.UnderlineKind == EFontUnderline.eUnderlineNone);

					var decorationsCollectionDU = new TextDecorationCollection();
					if (font.UnderlineKind == EFontUnderline.eUnderlineDouble)
					{
						decorationsCollectionDU.Add(System.Windows.TextDecorations.Underline);
						decorationsCollectionDU.Add(System.Windows.TextDecorations.Baseline);
					}
					if (font.Strikethrough == true)
						decorationsCollectionDU.Add(System.Windows.TextDecorations.Strikethrough);
					textRange.ApplyPropertyValue(Inline.TextDecorationsProperty, decorationsCollectionDU);
					break;
				case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ToggleStrikethrough:
					// The underline decorations are rebuilt from UnderlineKind before
					// strikethrough is flipped, because the applied collection replaces all
					// decorations on the range.
					var decorationsCollection = new TextDecorationCollection();
					switch (font.UnderlineKind)
					{
						case EFontUnderline.eUnderlineSingle:
						case EFontUnderline.eUnderlineSingleAccounting:
							decorationsCollection.Add(System.Windows.TextDecorations.Underline);
							break;
						case EFontUnderline.eUnderlineDouble:
						case EFontUnderline.eUnderlineDoubleAccounting:
							decorationsCollection.Add(System.Windows.TextDecorations.Underline);
							decorationsCollection.Add(System.Windows.TextDecorations.Baseline);
							break;
					}
					font.Strikethrough = !(font.Strikethrough ?? false);
					if ((bool)font.Strikethrough)
						decorationsCollection.Add(System.Windows.TextDecorations.Strikethrough);

					textRange.ApplyPropertyValue(Inline.TextDecorationsProperty, decorationsCollection);
					break;
				case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ChangeFontFamily:
					font.Name = e.StringValue;
					textRange.ApplyPropertyValue(TextElement.FontFamilyProperty, new FontFamily(font.Name));
					break;
				case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ChangeFontSize:
					font.Size = e.DoubleValue;
					textRange.ApplyPropertyValue(TextElement.FontSizeProperty, Zoom * font.Size * 96 / 72);
					break;
				case FormulaBoxFontUpdateEventArgs.FontUpdateOperation.ChangeFont:
					// The whole font object is replaced by the event's font, which is then stored
					// and broadcast instead of the one read above.
					font = e.FontValue;
					ApplyFontToTextRange(textRange, font);
					break;
			}
			// Storing the font lets later selection and font requests read it through
			// GetFontForText.
			SetFontForText(font);
			EndChange();

			GlobalControlEvents.OnFormulaBoxSelectedFontChanged(this, new FormulaBoxSelectedFontChangedEventArgs() { Font = font });
		}

		private void GlobalControlEvents_PreFinishedCellEditing(object sender, BooleanEventArgs args)
		{
			this._focused = false;
			this.TextWithFormat = BuildRichTextFromControl(); // this reinitializes the control, so we must take care about "focus"
		}

		void FormulaBoxInplace_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
		{
			// Every show and hide restarts width tracking, so a reopened editor starts from the
			// cell width.
			this._maxReachedWidth = 0;

			if ((bool)e.NewValue) // make visible
			{
				// Editing starts in the view model's current edit mode before the control is
				// positioned.
				this.StartEditing(ViewModelsFactory.FormulaBoxViewModel.EditMode);

				UpdatePosition();
			}
			else
			{
				ClearColors();
			}
		}

		Size MeasureString()
		{
			var formattedText = GetFormattedText(Document);

			// One font size converted at 96/72 is added as horizontal slack, e.g. FontSize 14.67
			// adds about 19.6.
			return new System.Windows.Size(formattedText.Width + this.FontSize * 96 / 72, formattedText.Height);
		}

		protected override Size MeasureOverride(Size constraint)
		{
			var ret = MeasureString();
			// The desired width is the text width clamped to [MinWidth, MaxWidth], e.g. text 150
			// with limits 63 and 680 stays 150.
			constraint.Width = Math.Max(MinWidth, Math.Min(MaxWidth, ret.Width));

			ret = base.MeasureOverride(constraint);
			// A changed width is stored and another measure is queued on the dispatcher, so layout
			// runs again with the new Width.
			if (Width != constraint.Width)
			{
				Width = constraint.Width;
				Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
				{
					this.InvalidateMeasure();
				}));
			}

			// The remembered width is first capped by the current constraint, so the control keeps
			// its widest measured width but never exceeds the current limit.
			_maxReachedWidth = Math.Min(constraint.Width, _maxReachedWidth);
			if (_maxReachedWidth > ret.Width)
				ret.Width = _maxReachedWidth;

			_maxReachedWidth = ret.Width;

			// Repositioning with the measured size keeps centre or right alignment anchored to the
			// cell while the width changes.
			SetPosition(ret);
			return ret;
		}

		protected override Size ArrangeOverride(Size arrangeBounds)
		{
			var newBounds = arrangeBounds;
			// The arranged width never falls below the cell width.
			newBounds.Width = Math.Max(MinWidth, newBounds.Width);

			var ret = base.ArrangeOverride(newBounds);
			if (this.functionsPopup != null && this.functionsPopup.IsOpen)
			{
				if (!BoundingBox.IsEmpty)
				{
					// Switching Placement to Relative and back, after arrange, makes an open popup
					// recompute its position relative to the moved or resized box.
					Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
					{
						var old = functionsPopup.Placement;
						functionsPopup.Placement = PlacementMode.Relative;
						functionsPopup.Placement = old;
					}));
				}
				else
				{
					// With an empty box the functions popup is hidden rather than repositioned;
					// the arguments popup is left unchanged in that case.
					Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
					{
						functionsPopup.Visibility = Visibility.Hidden;
					}));
				}
			}

			if (this.functionArgsPopup != null && this.functionArgsPopup.IsOpen)
			{
				if (!BoundingBox.IsEmpty)
				{
					Dispatcher.BeginInvoke(DispatcherPriority.Normal, new Action(() =>
					{
						var old = functionArgsPopup.Placement;
						functionArgsPopup.Placement = PlacementMode.Relative;
						functionArgsPopup.Placement = old;
					}));
				}
			}

			return ret;
		}

		private void SetPositionX(double w)
		{
			// The width used for placement is clamped to [MinWidth, MaxWidth] as in measuring.
			double usedWidth = Math.Min(Math.Max(MinWidth, w), MaxWidth);
			double left = _boundingBox.Left;
			var halign = HorizontalContentAlignment;
			// When the parent's flow direction differs from this control's, Left and Right are
			// swapped; a missing parent counts as LeftToRight.
			if (((this.Parent as FrameworkElement)?.FlowDirection ?? FlowDirection.LeftToRight) != this.FlowDirection)
			{
				if (halign == HorizontalAlignment.Left)
				{
					halign = HorizontalAlignment.Right;
				}
				else if (halign == HorizontalAlignment.Right)
				{
					halign = HorizontalAlignment.Left;
				}
			}
			// Centre places the extra width equally on both sides: box left 100, width 60, used
			// 120 gives 100 + (60 - 120) / 2 = 70; Right gives 100 - 60 = 40.
			if (halign == System.Windows.HorizontalAlignment.Center)
				left = _boundingBox.Left + (BoundingBox.Width - usedWidth) / 2;
			else if (halign == System.Windows.HorizontalAlignment.Right)
				left = _boundingBox.Left + (BoundingBox.Width - usedWidth);

			// The left edge never goes past LeftConstraint, even if the text then overflows on the
			// right.
			left = Math.Max(left, ViewModelsFactory.DocumentViewModel.LeftConstraint);
			Canvas.SetLeft(this, left);
		}

		private void SetPosition(Size ret)
		{
			// With an empty box the parked position set by UpdatePosition is kept.
			if (!_boundingBox.IsEmpty)
			{
				SetPositionX(ret.Width);
				Canvas.SetTop(this, _boundingBox.Top);
			}
		}

		protected override void OnPreviewKeyDown(KeyEventArgs e)
		{
			base.OnPreviewKeyDown(e);

			// Only arrow keys the base handler left unhandled are passed to previewArrows.
			if (!e.Handled)
			{
				if (e.Key == Key.Down ||
					e.Key == Key.Right ||
					e.Key == Key.Up ||
					e.Key == Key.Left)
				{
					previewArrows(e);
				}
			}
		}

		protected override void OnTextChanged(TextChangedEventArgs e)
		{
			base.OnTextChanged(e);
		}

		protected override void UpdateOnSheetChange()
		{
			// The name of the sheet where editing began is compared with the selected sheet's
			// name; a different sheet hides the in-place editor and detaches it.
			if (FormulaBoxBase._initialSheet != ViewModelsFactory.SheetsViewModel.SelectedSheetItem?.Name)
			{
				if (_focused) // if we had a focus on one of the formula boxes, we store that
				{
					// Focus is handed to the top formula box before _focused is cleared.
					GlobalControlEvents.OnTopFormulaBoxShouldTakeFocus(this, EventArgs.Empty);
				}
				ViewModelsFactory.FormulaBoxViewModel.InPlaceEditVisible = false;
				_focused = false;
				// we detach the inplace edit control from sheet on every sheet change becuase ActivateInPlaceEdit can be call from other sheet than FormulaBoxBase._initialSheet
				DetachFromUI();
			}
			else
			{
				// Returning to the sheet where editing began makes the in-place editor visible
				// again.
				ViewModelsFactory.FormulaBoxViewModel.InPlaceEditVisible = true;
			}
			base.UpdateOnSheetChange();
		}

		internal override void TryToUpdateText(TextWithFormat text)
		{
			UpdateRichControlText(text);
		}

		IEnumerable<TextElement> GetRunsAndParagraphs(FlowDocument doc)
		{
			// Context positions are walked forward, and each element is yielded at its end tag, so
			// every Run and Paragraph appears once in document order, a paragraph after its runs;
			// other inline elements are not yielded.
			for (TextPointer position = doc.ContentStart;
				position != null && position.CompareTo(doc.ContentEnd) <= 0;
				position = position.GetNextContextPosition(LogicalDirection.Forward))
			{
				if (position.GetPointerContext(LogicalDirection.Forward) is TextPointerContext.ElementEnd)
				{
					if (position.Parent is Run run)
						yield return run;
					else if (position.Parent is Paragraph para)
						yield return para;
				}
			}
		}

		public FormattedText GetFormattedText(FlowDocument doc)
		{
			if (doc == null)
			{
				throw new ArgumentNullException("doc");
			}

			// The plain text of the whole document is formatted with document-level typeface, size
			// and brush, and each run's own formatting is then overlaid by character offset.
			string text = new TextRange(doc.ContentStart, doc.ContentEnd).Text;
			var cultureInfo = CultureInfo.CurrentCulture;
			var flowDirection = doc.FlowDirection;
			var typeface = new Typeface(doc.FontFamily, doc.FontStyle, doc.FontWeight, doc.FontStretch);
			var emsize = doc.FontSize;
			var foreground = doc.Foreground;

			FormattedText formattedText;

			// Pixels-per-dip from this visual makes the measured width match the current display
			// scaling.
			var dpi = VisualTreeHelper.GetDpi(this);
			formattedText = new FormattedText(text, cultureInfo, flowDirection, typeface, emsize, foreground, dpi.PixelsPerDip);


			int start = 0;
			try
			{
				foreach (var element in GetRunsAndParagraphs(doc))
				{
					if (element is Run run)
					{
						var length = run.Text.Length;
						formattedText.SetFontFamily(run.FontFamily, start, length);
						formattedText.SetFontStyle(run.FontStyle, start, length);
						formattedText.SetFontWeight(run.FontWeight, start, length);
						formattedText.SetFontSize(run.FontSize, start, length);
						formattedText.SetForegroundBrush(run.Foreground, start, length);
						formattedText.SetFontStretch(run.FontStretch, start, length);
						formattedText.SetTextDecorations(run.TextDecorations, start, length);
						start += length;
					}
					else
					{
						// Each paragraph end is assumed to add Environment.NewLine to the
						// extracted text, keeping later run offsets aligned with it.
						start += System.Environment.NewLine.Length;
					}
				}
			}
			catch (Exception)
			{
				// When a run's offsets fall outside the text, a FormattedText setter throws; a
				// telemetry event records the text under key "-1" and each run length under "0",
				// "1" and so on, and the partly formatted text is still returned.
				var errData = new Dictionary<string, object>();
				int i = -1;
				errData.Add(i.ToString(), formattedText.Text);
				i++;
				foreach (var element in GetRunsAndParagraphs(doc))
				{
					if (element is Run run)
					{
						var length = run.Text.Length;
						errData.Add(i.ToString(), length.ToString());
						i++;
					}
				}
				MsTelemetry.SendEvent("mobisystems.Windows.Sheets.GetFormattedTextCrash", errData, null, SeverityLevel.Error);
			}

			return formattedText;
		}

		private void OnFormatDialog(object sender, FormulaBoxRequestFontFormatDialogEventArgs args)
		{
			var dialog = new StandaloneFontFormatDialog();

			Format format = new Format();
			// The dialog starts from the font at the requested selection.
			format.Font = GetFontAtPos(MapStringPosToTextRange(args.SelectionStart, args.SelectionLength));
			FontControlViewModel viewModel = new FontControlViewModel(format, false);
			dialog.DataContext = viewModel;
			
			// Only on confirmation is format.Font, the object handed to the dialog's view model,
			// returned to the requester through args.
			if (dialog.ShowDialog() == true)
			{
				args.Font= format.Font;
			}
		}
	}
}
