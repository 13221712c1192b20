/*
 * Keeps named voice sections as byte arrays in a Hashtable keyed by lowercased name, and turns the
 * whole table into one byte array and back with BinaryFormatter. The indexer reads and writes
 * single sections, RawVoiceData serializes or restores the whole table, and
 * IsVoiceDictationPresent reports whether any section holds bytes. When reading bytes back, the
 * nested binder limits which types the formatter may bind.
 */
using System;
using System.Collections;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

//import cyviRix library files
using Neo.Core;
using Neo.Core.Qualifiers;
using Neo.Framework;
using cyviRix.Prm.BusinessObject;
using System.Windows.Forms;

namespace cyviRix.FrameworkBO.Util.Voice
{
    /// <summary>
    /// Summary description for InNoteDictation.
    /// </summary>
    public class InNoteDictation
    {
        /// <summary>
        /// Created lazily by the indexer setter or the RawVoiceData setter; until then it is null,
        /// which every getter treats as having no sections.
        /// </summary>
        private Hashtable voiceSection;

        public InNoteDictation()
        {

        }

        /// <summary>
        /// Every get and set lowercases the key, so "Intro" and "intro" name the same section; a
        /// missing key or absent table yields null, and setting an existing key replaces its bytes.
        /// </summary>
        public byte[] this[string key]
        {
            get
            {
                if (voiceSection != null
                    && voiceSection.ContainsKey(key.ToLower()))
                {
                    return (byte[])voiceSection[key.ToLower()];
                }
                else
                {
                    return null;
                }
            }
            set
            {
                if (voiceSection == null)
                {
                    voiceSection = new Hashtable();
                }

                if (voiceSection.ContainsKey(key.ToLower()))
                {
                    voiceSection[key.ToLower()] = value;
                }
                else
                {
                    voiceSection.Add(key.ToLower(), value);
                }

            }
        }

        public byte[] RawVoiceData
        {
            get
            {
                // Stays null when the table is absent or has no entries, so an empty table
                // produces no bytes at all.
                byte[] buf = null;

                if (voiceSection != null
                    && voiceSection.Count > 0)
                {
                    using (MemoryStream ms = new MemoryStream())
                    {
                        BinaryFormatter formatter = new BinaryFormatter();
                        formatter.Serialize(ms, voiceSection);
                        buf = ms.GetBuffer();
                    }
                }

                return buf;
            }
            set
            {
                // Null or zero-length input leaves the current table as it is.
                if (value != null && value.Length > 0)
                {
                    using (MemoryStream ms = new MemoryStream(value))
                    {
                        BinaryFormatter formatter = new BinaryFormatter();
                        formatter.Binder = new VoiceSectionBinder();
                        if (voiceSection == null)
                        {
                            voiceSection = new Hashtable();
                        }
                        // If deserialization throws, the exception is swallowed and the earlier
                        // table, or a new empty one when there was none, stays in place.
                        try
                        {
                            voiceSection = (Hashtable)formatter.Deserialize(ms);
                        }
                        catch
                        {
                        }
                    }
                }
            }
        }

        public bool IsVoiceDictationPresent
        {
            get
            {
                bool isPresent = false;
                if (voiceSection != null)
                {
                    // Stops at the first section holding at least one byte; sections set to null
                    // or to empty arrays do not count as present.
                    foreach (String element in voiceSection.Keys)
                    {
                        //if length if greater than zero, there is data
                        if (this[element] != null && this[element].Length > 0)
                        {
                            isPresent = true;
                            break;
                        }
                    }
                }
                return isPresent;
            }
        }

        // only lets the stored table of voice sections be read back
        private sealed class VoiceSectionBinder : SerializationBinder
        {
            /// <summary>
            /// Returning null lets the formatter resolve the four listed core-library types itself;
            /// any other assembly or type name throws SerializationException, which the
            /// RawVoiceData setter catches.
            /// </summary>
            public override Type BindToType(string assemblyName, string typeName)
            {
                bool isCoreLibrary = assemblyName != null
                    && assemblyName.StartsWith("mscorlib", StringComparison.OrdinalIgnoreCase);

                if (isCoreLibrary
                    && (typeName == typeof(Hashtable).FullName
                        || typeName == typeof(string).FullName
                        || typeName == typeof(byte[]).FullName
                        || typeName == typeof(object[]).FullName))
                {
                    return null;
                }

                throw new SerializationException("Unexpected type in voice data: " + typeName);
            }
        }
    }	// end of public class InNoteDictation
}
