/*
 * Rewrites a warning property read from an object section by moving a recognised prefix out of its
 * string value and into the property name. The value keeps only the text after the prefix, and the
 * name gets a matching suffix (Unique, ExtendedDuplicate or Duplicate).
 */
namespace QuariNex.Components.Model.CPI;

using System;
using QuariNex.Components.CPI;
using QuariNex.Components.CPI.Xml;
using QuariNex.Components.Localization.Properties;
using CPI = QuariNex.Components.CPI;

public class ContentUpgrade : IContentUpgrade
{
  public void Upgrade(CPI.CpiPropertyProperties prop, CPI.ICpiSection section, CPI.Xml.CpiXmlReaderBase cpiXmlReader)
  {
    if (section is CPI.ICpiObjectSection && prop.Name == "cpiWarning.PropertyName")
    {
      // Non-string values are left untouched, because the prefix test needs text.
      if (prop.DataType != "xs:string")
        return;
      string str = prop.Value.ToString();
      // The first prefix that matches wins, so this order decides the result whenever one resource
      // text begins with another.
      if (str.StartsWith(Resources.Components_TXT_Unique))
      {
        prop.Value = cpiXmlReader.GetStringInstance(str.Substring(Resources.Components_TXT_Unique.Length));
        prop.Name = cpiXmlReader.GetStringInstance("cpiWarning.PropertyName.Unique");
      }
      else if (str.StartsWith(Resources.Components_TXT_ExtendedDuplicate))
      {
        prop.Value = cpiXmlReader.GetStringInstance(str.Substring(Resources.Components_TXT_ExtendedDuplicate.Length));
        prop.Name = cpiXmlReader.GetStringInstance("cpiWarning.PropertyName.ExtendedDuplicate");
      }
      else if (str.StartsWith(Resources.Components_TXT_Duplicate))
      {
        prop.Value = cpiXmlReader.GetStringInstance(str.Substring(Resources.Components_TXT_Duplicate.Length));
        prop.Name = cpiXmlReader.GetStringInstance("cpiWarning.PropertyName.Duplicate");
      }
    }
  }
}
