/*
 * Writes validation failures as UTF-8 text lines to a caller-supplied stream. Write(object, ...)
 * uses reflection to find Name and ID properties on the failing object and picks one of four
 * resource format strings for a header line. A second line then names the property, its value and
 * the error. Arguments pass through Format, which renders DateTime values in the sortable pattern
 * and other non-string values with the invariant culture before string.Format runs. Every method
 * that touches the stream checks it for null first, so after Close all writes and flushes do
 * nothing.
 */
using System;
using System.Text;
using System.IO;

using QuariNex.Components.CPI;
using System.Globalization;

namespace QuariNex.Components.Model.CPI
{
    public class DefaultValidationLogging : IValidationLogging
    {
        private Stream _stream;
	
	    public DefaultValidationLogging(Stream stream)
	    {
            _stream = stream;
	    }

        private string FormatDateTime(DateTime dateTime)
        {
            return dateTime.ToString(CultureInfo.InvariantCulture.DateTimeFormat.SortableDateTimePattern);
        }


        /// <summary>
        /// validatedObject must be non-null, since GetType is called on it. The header is chosen by
        /// which properties exist, not by their values: a type with an ID property but no Name gets
        /// the WithId message even when ID is null. A Name or ID property whose value is not a
        /// string yields null, which string.Format prints as empty.
        /// </summary>
        public void Write(object validatedObject, string propName, object propValue, string errorMsg)
        {
            string name = string.Empty;
            string id = string.Empty;

            System.Reflection.PropertyInfo nameProp = validatedObject.GetType().GetProperty("Name");
            System.Reflection.PropertyInfo idProp = validatedObject.GetType().GetProperty("ID");

            if (nameProp != null)
            {
                name = nameProp.GetValue(validatedObject,null) as string;
            }

            if (idProp != null)
            {
                id = idProp.GetValue(validatedObject, null) as string;
            }

            string type = validatedObject.GetType().Name;

            if (nameProp == null && idProp == null)
            {
                WriteLine(Localization.Properties.Resources.Components_TXT_CpiObjectIsInvalid, type);
            }
            else if (nameProp == null && idProp != null)
            {
                WriteLine(Localization.Properties.Resources.Components_TXT_CpiObjectIsInvalidWithId, type, id);
            }
            else if (nameProp != null && idProp == null)
            {
                WriteLine(Localization.Properties.Resources.Components_TXT_CpiObjectIsInvalidWithName, type, name);
            }
            else
            {
                WriteLine(Localization.Properties.Resources.Components_TXT_CpiObjectIsInvalidWithIdName, type, id, name);
            }
            
            WriteLine(Localization.Properties.Resources.Components_TXT_PropertyValueIsInvalid, propName, propValue, errorMsg);
        }

 
        /// <summary>
        /// Empty text is skipped, so WriteLine with an empty string still emits the newline.
        /// </summary>
        private void Write(string log)
        {
            if (_stream != null && !string.IsNullOrEmpty(log))
            {
                byte[] bytes = Encoding.UTF8.GetBytes(log);
                _stream.Write(bytes, 0, bytes.Length);
            }
        }

        private void Write(string format, params object[] args)
        {
            if (_stream != null)
            {
                Write(Format(format, args));
            }
        }

        /// <summary>
        /// Replaces elements of args in place, so a caller's array holds the converted strings
        /// afterwards. Example: a double 1.5 becomes "1.5" even under a culture that uses a comma
        /// decimal separator, and null stays null.
        /// </summary>
        public string Format(string format, params object[] args)
        {
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] is DateTime)
                {
                    args[i] = FormatDateTime((DateTime)args[i]);
                }
                else if (!(args[i] is string) && args[i] != null)
                {
                    args[i] = Convert.ToString(args[i], CultureInfo.InvariantCulture);
                }
            }

            return string.Format(format, args);
        }

        /// <summary>
        /// Writes log verbatim, so braces are not treated as format items, unlike the protected
        /// overload.
        /// </summary>
        public void WriteLine(string log)
        {
            if (_stream != null)
            {
                Write(log);
                Write(Environment.NewLine);
            }
        }

        protected void WriteLine(string format, params object[] args)
        {
            if (_stream != null)
            {
                Write(format, args);
                Write(Environment.NewLine);
            }
        }

        public void Flush()
        {
            if (_stream != null)
            {
                _stream.Flush();
            }
        }

        public void Close()
        {
            if (_stream != null)
            {
                _stream.Close();
                _stream = null;
            }
        }
    }
}
