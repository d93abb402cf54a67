using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Xml.Linq;
using System.IO;

namespace Snippets
{
    static class Lang
    {
        public static TranslationPack defaultLanguage = null;
        public static TranslationPack currentLanguage = null;

        /// <summary>
        /// English is the fallback pack. A missing or bad second file leaves currentLanguage empty,
        /// so lookups fall through to English.
        /// </summary>
        public static void initializeXML(string englishFilename, string defaultLangFilename)
        {
            defaultLanguage = new TranslationPack();
            defaultLanguage.loadFromXML(englishFilename,true);

            // ara cridar el possible fitxer de llenguatge per defecte, que pot o no estar definit
            currentLanguage = new TranslationPack();
            currentLanguage.loadFromXML(defaultLangFilename,true);
        }


        /// <summary>
        /// Lookup order is current, then default, then the key itself. An empty translation is
        /// treated as missing.
        /// </summary>
        public static string getText(string key)
        {
            string s;

            if (currentLanguage != null)
            {
                s = currentLanguage.getText(key);
                if (!string.IsNullOrEmpty(s))
                    return (s);
            }
            if (defaultLanguage != null)
            {
                s = defaultLanguage.getText(key);
                if (!string.IsNullOrEmpty(s))
                    return (s);
            }
            // If not present, return the key
            return (key);
        }
    }
    class TranslationPack
    {
        private Dictionary<string,string> translation = new Dictionary<string,string>();
        private bool wasCompressed;
        /// <summary>
        /// Every load clears the dictionary, so a failed load leaves the pack empty. All errors,
        /// including bad XML or a string without a name attribute, return false.
        /// </summary>
        public bool loadFromXML(string fn , bool replaceCRonName = true)
        {
            translation.Clear();

            try
            {
                // wasCompressed remembers whether the source was gzip, so saveAsXML writes the
                // file back in the same form.
                wasCompressed = false;
                MemoryStream ms = FileIO.readContentFile(fn);
                if (ms == null)
                    throw new FileNotFoundException(fn);

                if (GZipTools.isCompressedStream(ms))
                {
                    wasCompressed = true;
                    ms = GZipTools.getDecompressedStream(ms);
                }
                // Amb això podem fer servir la compressió. En cas
                // de no tenir al fitxer la capçalera de compressió,
                // a l'escriure es mantindrà no comprimit.
                // Si estava comprimit, amb el wasCompressed
                // es mantindrà la capçalera de compressió.
                
                byte[] toBytes = ms.ToArray();
                string buff = Encoding.UTF8.GetString(toBytes, 0, toBytes.Length);

                // Carrega el fitxer XML sencer i el deixa disponible
                // per consultar dinàmicament per identificador.
                // Els caràcters han d'aparèixer en format de cadena
                // interpretada per C#.

                XDocument langDoc = XDocument.Parse(buff);
                // Get the main <resources>
                var all_strings = langDoc.Descendants("resources");

                // Get every tring and store it in the dictionary
                var specific_strings = langDoc.Descendants("string");
                foreach (var str in specific_strings)
                {
                    string id = str.Attribute("name").Value.ToString();
                    string value = str.Value.ToString();
                    // Escaped "\n" sequences in names become real newlines only when
                    // replaceCRonName is set. Values always have \n, \t and \' unescaped.
                    if (replaceCRonName == true)
                        id = id.Replace("\\n", "\n");
                    value = value.Replace("\\n", "\n");
                    value = value.Replace("\\t", "\t");
                    if (value.Contains("\\\'"))
                        value = value.Replace("\\\'", "\'");
                    // If a name appears twice, the later entry overwrites the earlier one.
                    translation[id]=value;
                }
                return (true);
            }
            catch
            {
                return (false);
            }
        }
        /// <summary>
        /// A null key gives "" and an unknown key gives null. Lang.getText treats both as missing.
        /// </summary>
        public string getText(string key)
        {
            if (key == null)
                return "";
            string translat;
	        if (!translation.TryGetValue(key,out translat))
                return (null);
            return (translat);
        }
        public void setText(string key , string value)
        {
            translation.Remove(key);
            translation.Add(key,value);
        }
        public void removeText(string key)
        {
            translation.Remove(key);
        }
        public Dictionary<string,string> getRawDictionary()
        {
            return (translation);
        }
        private void writeToMS(MemoryStream ms, string str)
        {
            byte[] buff = cpp.stringToBytes(str);
            ms.Write(buff, 0, buff.Length);
        }

        /// <summary>
        /// Values are written without XML escaping or re-escaping of newlines, so text containing
        /// &lt; or &amp; may not load back.
        /// </summary>
        public bool saveAsXML(string fn)
        {
            MemoryStream ms = new MemoryStream();
            
            writeToMS(ms,"<?xml version=\"1.0\" encoding=\"utf-8\"?>\n");
            writeToMS(ms,"<resources>\n");
            foreach (string k in translation.Keys)
            {
                writeToMS(ms, String.Format("\t<string name=\"{0}\">{1}</string>\n", k, translation[k]));
            }
            writeToMS(ms,"</resources>\n");

            // és comprimit quan es demanava a la lectura.
            if (wasCompressed)
                ms = GZipTools.getCompressedStream(ms);
            FileIO.writeLocalFile(fn, ms);
            return (true);
        }
     }
}
