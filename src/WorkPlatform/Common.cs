/*
 * Loads lookup data from XML files in a SystemData folder beside the executable, and offers
 * helpers for XML serialization and for copying properties. The static constructor loads the label
 * list once, on first use of Common, and RefreshLabel reloads it. CompanyList and DropDictionary
 * read their files fresh on each call. The serialize and deserialize pairs round-trip objects
 * through strings or files, using an XmlSerializer built for the runtime type or for a given type.
 * The structs and attachment classes below describe the shapes those files hold, and each property
 * is read from an XML attribute.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml.Serialization;

namespace WorkPlatform
{
    public class Common
    {
        /// <summary>
        /// The path is built from the executable's directory, so the lookup files are found next to
        /// the program whatever the current working directory is.
        /// </summary>
        static readonly string SystemData = Application.StartupPath + "\\SystemData";
        static string label = "\\Label.xml";
        private static string companyList = "\\CompanyList.xml";
        public static List<Label> SystemLabel { get; set; }
        /// <summary>
        /// Runs before the first access to any static member, so SystemLabel is filled without an
        /// explicit call; if Label.xml is missing, SystemLabel stays null.
        /// </summary>
        static Common()
        {
            RefreshLabel();
        }
        /// <summary>
        /// Replaces SystemLabel with the file's contents only when Label.xml exists; otherwise the
        /// previous list, or null, is kept.
        /// </summary>
        public static void RefreshLabel()
        {
            if (File.Exists(SystemData + label))
            {
                XmlSerializer XmlSerializerLabel = new XmlSerializer(typeof(List<Label>));
                Stream streamLabel = GetResourceStream(SystemData + label);
                SystemLabel = (List<Label>)XmlSerializerLabel.Deserialize(streamLabel);
                streamLabel.Close();
            }
        }
        static Stream GetResourceStream(string name)
        {
            return File.OpenRead(name);
        }

        /// <summary>
        /// Opens CompanyList.xml without an existence check, so a missing file makes File.OpenRead
        /// throw; each call deserializes a new list.
        /// </summary>
        public static List<Company> CompanyList()
        {
            XmlSerializer s = new XmlSerializer(typeof(List<Company>));
            {
                Stream stream = GetResourceStream(SystemData + companyList);
                var list = (List<Company>)s.Deserialize(stream);
                stream.Close();
                return list;
            }

        }
        /// <summary>
        /// Reads a named lookup list from the Enum subfolder; for example, name "Region" reads
        /// SystemData\Enum\Region.xml. A missing file yields an empty list rather than an error, so
        /// a control whose Key has no file shows no items.
        /// </summary>
        public static List<DictionaryItem> DropDictionary(string name)
        {
            string fileName = SystemData + "\\Enum\\" + name + ".xml";
            if (File.Exists(fileName))
            {
                XmlSerializer XmlSerializerDictionary = new XmlSerializer(typeof(List<DictionaryItem>));
                {
                    Stream stream = GetResourceStream(fileName);
                    var list = (List<DictionaryItem>)XmlSerializerDictionary.Deserialize(stream);
                    stream.Close();
                    return list;
                }
            }
            return new List<DictionaryItem>();

        }

        /// <summary>
        /// Serializes with the object's runtime type, so a derived instance writes its own extra
        /// members; a null obj throws at GetType.
        /// </summary>
        public static string UserDataSerialize(object obj)
        {
            XmlSerializer s = new XmlSerializer(obj.GetType());
            StringBuilder sb = new StringBuilder();
            StringWriter w = new StringWriter(sb);
            s.Serialize(w, obj);
            w.Close();
            return sb.ToString();
        }
        /// <summary>
        /// Writes the same XML to a file, replacing any existing content because append is false.
        /// </summary>
        public static void UserDataSerialize(object obj, string fullName)
        {
            XmlSerializer s = new XmlSerializer(obj.GetType());
            StreamWriter w = new StreamWriter(fullName, false);
            s.Serialize(w, obj);
            w.Close();
        }

        /// <summary>
        /// The caller casts the result to the requested type; if the XML root does not fit that
        /// type, Deserialize throws.
        /// </summary>
        public static object UserDataDeserialize(string objString, Type type)
        {
            XmlSerializer d = new XmlSerializer(type);
            StringReader r = new StringReader(objString);
            object obj = d.Deserialize(r);
            r.Close();
            return obj;
        }
        public static object UserDataDeserializeByPath(string fullName, Type type)
        {
            XmlSerializer d = new XmlSerializer(type);
            StreamReader r = new StreamReader(fullName);
            object obj = d.Deserialize(r);
            r.Close();
            return obj;
        }



        /// <summary>
        /// Copies each public property of src onto the property of the same name on obj, by
        /// reflection. Every source property needs a writable property of compatible type on obj;
        /// if obj lacks the name, GetProperty returns null and the call throws.
        /// </summary>
        public static void SetValue(object src, ref object obj)
        {
            PropertyInfo[] props = src.GetType().GetProperties();
            foreach (var item in props)
            {
                obj.GetType().GetProperty(item.Name).SetValue(obj, item.GetValue(src, null), null);
            }
        }
        /// <summary>
        /// Writes one control's value into the ProjectInfo property named by the control's Key,
        /// always as the value's string form; for example, a WDropDown with no selection stores "".
        /// </summary>
        public static void SetValue(IInput input, ref ProjectInfo obj)
        {
            PropertyInfo pi = obj.GetType().GetProperty(input.Key);
            pi.SetValue(obj, input.Value.ToString(), null);
        }
    }
    /// <summary>
    /// Describes one field: Title and Remark are text, and AllowNull is what the Check methods of
    /// WDropDown, WMaskedTextBox and WRichTextBox compare against AllowNull.否.
    /// </summary>
    [Serializable]
    public struct Label
    {

        [XmlAttribute]
        public string ParamKey { get; set; }
        [XmlAttribute]
        public string Key { get; set; }
        [XmlAttribute]
        public string Title { get; set; }
        [XmlAttribute]
        public AllowNull AllowNull { get; set; }
        [XmlAttribute]
        public string Remark { get; set; }
    }
    [Serializable]
    public struct Skin
    {
        [XmlAttribute]
        public string Key { get; set; }
        [XmlAttribute]
        public string Title { get; set; }
    }
    /// <summary>
    /// The attribute names are given explicitly, so renaming a property here does not change which
    /// XML attribute it reads.
    /// </summary>
    [Serializable]
    public struct Company
    {
        [XmlAttribute("pk_industry")]
        public string pk_industry { get; set; }
        [XmlAttribute("indycode")]
        public string indycode { get; set; }
        [XmlAttribute("budtcode")]
        public string budtcode { get; set; }
        [XmlAttribute("indyname")]
        public string indyname { get; set; }
        [XmlAttribute("indyalias")]
        public string indyalias { get; set; }

    }

    /// <summary>
    /// One entry of a lookup list: Key is the stored value, Title is the shown text, and ParamKey
    /// is the parent value the dropdown controls filter on.
    /// </summary>
    [Serializable]
    public struct DictionaryItem
    {

        [XmlAttribute]
        public string ParamKey { get; set; }
        [XmlAttribute]
        public string Key { get; set; }
        [XmlAttribute]
        public string Title { get; set; }
    }

    [Serializable]
    public class AttachmentBase
    {
        [XmlAttribute]
        public string filename { get; set; }
        [XmlAttribute]
        public string filedesc { get; set; }
        [XmlAttribute]
        public string fileurl { get; set; }
        [XmlAttribute]
        public Guid guid { get; set; }
    }
    /// <summary>
    /// Inherits the four attributes of AttachmentBase and adds three more on the same XML element.
    /// </summary>
    [Serializable]
    public class Attachment : AttachmentBase
    {
        [XmlAttribute]
        public Int64 filesize { get; set; }
        [XmlAttribute]
        public string projtype { get; set; }

        [XmlAttribute]
        public string attclass { get; set; }
    }

}
