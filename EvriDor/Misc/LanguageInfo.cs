/*
 * Loads language definitions from XML with a languages root holding language elements. Each
 * element carries id, name, langString and active attributes and a labels list of label elements.
 * GetLanguageListEntries turns only the active languages into lookup entries, with the id as value
 * and the name as label.
 */
using EvriDor.UI;

using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace EvriDor.Misc
{
    [XmlType("language")]
    public class LanguageInfo
    {

        public static List<LanguageInfo> GetLanguageInfoFromStream(Stream stream)
        {
            var serializer = new XmlSerializer(typeof(List<LanguageInfo>), new XmlRootAttribute("languages"));
            return serializer.Deserialize(stream) as List<LanguageInfo>;
        }

        public static List<MIVATIXLookupEntry> GetLanguageListEntries(List<LanguageInfo> langs)
        {
            List<MIVATIXLookupEntry> items = new List<MIVATIXLookupEntry>();

            foreach (LanguageInfo l in langs)
            {
                if (l.Active)
                {
                    MIVATIXLookupEntry t = new MIVATIXLookupEntry();
                    t.Value = l.Id;
                    t.Label = l.Name;
                    items.Add(t);
                }
            }

            return items;
        }



        [XmlAttribute("id")]
        public string Id { get; set; }

        [XmlAttribute("name")]
        public string Name { get; set; }

        [XmlAttribute("langString")]
        public string Langstring { get; set; }

        /// <summary>
        /// A language element without an active attribute counts as active, because the serializer
        /// then leaves this initial true in place.
        /// </summary>
        [XmlAttribute("active")]
        public bool Active { get; set; } = true;

        [XmlArray("labels")]
        public List<LanguageLabel> Labels { get; set; } = new List<LanguageLabel>();

    }

    [XmlType("label")]
    public class LanguageLabel
    {
        [XmlAttribute("id")]
        public string ControlName { get; set; }

        /// <summary>
        /// This property has no attribute mapping, so the serializer reads it from a ScreenName
        /// element; labels without one keep this default.
        /// </summary>
        public string ScreenName { get; set; } = "LoginLangstrings";

        [XmlAttribute("value")]
        public string Value { get; set; }
    }
}
