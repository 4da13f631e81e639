/*
 * Holds a note with type, creation time, author and text. Text never holds null, because the
 * setter turns null into an empty string.
 */
using System;
using QuariNex.Components.CPI.Core;
using QuariNex.Components.CPI.Common;
using QuariNex.Components.Model.CPI;

namespace QuariNex.Components.Model
{
	public class Note : CpiPersistence, QuariNex.Components.CPI.INote
	{
		public Note()
		{
		}		

		public QuariNex.Components.CPI.NoteType Type { get; set; }
		public DateTime? Created { get; set; }
		public string Author { get; set; }

		public bool IsValid(ValidationContext context)
		{
			bool bIsValid = true;

			// This line assigns instead of combining, so the initial true has no effect and the
			// Author result starts the chain.
			bIsValid = CpiValidator.ValidateProperty(this, "Author", this.Author, 50, true, context);
			bIsValid &= CpiValidator.ValidateProperty(this, "Text", this.Text, 255, false, context);

			return bIsValid;
		}

		private string _text = String.Empty;
		public String Text
		{
			get
			{
				return _text;
			}
			set
			{
				if (value == null)
				{
					_text = String.Empty;
				}
				else
				{
					_text = value;
				}
			}
		}
		
	}
}
