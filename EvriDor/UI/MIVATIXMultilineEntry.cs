/*
 * Implements a multi-line version of the entry control that edits through an Editor. When
 * disabled, it shows an italic read-only label instead, optionally inside a scroll view. Text set
 * before ReadyForText turns true is held in TmpText and copied into the editor at that moment.
 */
using System;
using Xamarin.Forms;

namespace EvriDor.UI
{
	public class MIVATIXMultilineEntry : MIVATIXEntry, ITMADataControl,  ITMAUsesLangstring, ITMANotificationListener
	{
		protected override void CreateInputField()
		{
			var editorField = new Editor();
			editorField.TextChanged += MIVATIXEntry_TextChanged;
			this.InputField = editorField; 

		}

		protected virtual Editor EditorField
		{
			get
			{
				return InputField as Editor; 
			}
		}

		protected ScrollView ReadOnlyScroller { get; set; }
		protected Label ReadOnlyTextLabel { get; set; }

		protected override void BuildView()
		{
			base.BuildView();

			var palette = MIVATIXWidgetColorPalette.Disabled;
			this.ReadOnlyScroller = new ScrollView();
			this.ReadOnlyTextLabel = new Label { FontAttributes = FontAttributes.Italic, TextColor = palette.TextColor };

			// Negotiate special rules for a Multiline
			this.IsClippedToBounds = true; 
		}


		public override void ManageEnableDisableFeatures()
		{
			base.ManageEnableDisableFeatures();

			if (IsEnabledEvriDor == true)
			{
				// Enabling and disabling swap the frame's content between the editor and the
				// read-only label, so both must exist (built in BuildView and CreateInputField).
				InternalFrame.Content = InputField;
			}
			else
			{
				if(IsReadOnlyScrollable)
				{
					ReadOnlyScroller.Content = ReadOnlyTextLabel;
					InternalFrame.Content = ReadOnlyScroller;
				}
				else
				{
					InternalFrame.Content = ReadOnlyTextLabel; 
				}
			}
		}

		bool readyForText = false;
		public bool ReadyForText
		{
			get
			{
				return readyForText;
			}
			set
			{
				// Only the first switch to true has any effect. Setting false, or true again, is
				// ignored.
				if (value == true && !readyForText)
				{
					// The flag is cleared while the held text is copied in and set again
					// afterwards. Code that checks it during the TextChanged raised by this copy
					// therefore sees init as incomplete.
					this.IsDataControlInitCompleted = false;
					readyForText = true;
					EditorField.Text = this.TmpText;

					this.IsDataControlInitCompleted = true;
				}
			}
		}

		string TmpText { get; set; }

		public override string Text
		{
			get
			{
				if (ReadyForText == false)
				{
					return TmpText;
				}

				return EditorField.Text;
			}
			set
			{
				var tmp = value;
				if (tmp != null)
				{
					// Line endings are normalised only for the read-only label, so "a\r\nb" shows
					// as "a\nb" there. The editor and TmpText receive the value unchanged.
					tmp = tmp.Replace("\r\n", "\n").Replace("\r", "\n");
				}
                ReadOnlyTextLabel.Text = tmp; 
				if (ReadyForText == false)
				{
					TmpText = value;
				}
				else
				{
					EditorField.Text = value;
				}

			}
		}
	}
} 
