/*
 * Persists app data as files in the user's documents folder. Objects are stored as XML through
 * XmlSerializer and raw text is written as it is. User credentials have each field Base64-encoded
 * before the XML step. Every public method passes its filename through FullInstallFile, so callers
 * pass bare names such as the four constants. SaveProtected keeps one previous copy as name.bak,
 * and Clear removes the user-data and trace files along with that backup. The typed loaders differ
 * on failure: Load(object, …) logs and rethrows, while Load(Type, …) logs and returns null, which
 * is how LoadEncoded can return null.
 */
using System;
using System.Dynamic;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.CompilerServices;
using System.Text;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace TeslaCoreForms.TeslaCoreBase
{
    /// <summary>
    /// Carries a title and message pair as plain public fields, left null until set.
    /// </summary>
    public class NotificationEventArgs : EventArgs
    {
        public string Title;
        public string Message;
    }

    public static class FileManager
    {
        /// <summary>
        /// Bare file names that FullInstallFile resolves under the documents folder; none has an
        /// extension, and Clear also deletes the .bak sibling of the user-data file.
        /// </summary>
        public static readonly string UserdataFile = "UserData";
        public static readonly string TraceFile = "Trace";
        public static readonly string DemoApiVehicleFile = "DVehicle";
        public static readonly string DemoApiVehicleDataFile = "DVehicleData";

        /// <summary>
        /// Returns the Base64 form of the UTF-8 bytes, e.g. "ab" gives "YWI=". Any exception,
        /// including the one GetBytes throws for null, yields "", so a null field comes back as an
        /// empty string.
        /// </summary>
        public static string Base64Encode(string plainText)
        {
            try
            {
                var plainTextBytes = System.Text.Encoding.UTF8.GetBytes(plainText);
                return Convert.ToBase64String(plainTextBytes);
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Reverses Base64Encode; null or non-Base64 input throws inside and is returned as "", so
        /// a bad value cannot be told apart from an empty one.
        /// </summary>
        public static string Base64Decode(string base64EncodedData)
        {
            try
            {
                var base64EncodedBytes = System.Convert.FromBase64String(base64EncodedData);
                return System.Text.Encoding.UTF8.GetString(base64EncodedBytes);
            }
            catch (Exception ex)
            {
                return "";
            }
        }

        /// <summary>
        /// Writes an encoded copy so the caller's object keeps its plain values; client_id and
        /// client_secret are not copied and stay null in what is written.
        /// </summary>
        public static void SaveEncoded(UserData u, string filename)
        {
            UserData u1 = new UserData();
            u1.email = Base64Encode(u.email);
            u1.password = Base64Encode(u.password);
            u1.token = Base64Encode(u.token);
            u1.date = Base64Encode(u.date);
            u1.expiredate = Base64Encode(u.expiredate);
            u1.refreshtoken = Base64Encode(u.refreshtoken);

            Save(u1, filename);
        }

        /// <summary>
        /// Expects type to be UserData; because it reads through Load(Type, …), a missing or
        /// unreadable file gives null here, otherwise all six fields are decoded into a fresh
        /// object.
        /// </summary>
        public static UserData LoadEncoded(Type type, string filename)
        {
            UserData ud = (UserData)Load(type, filename);
            if (ud != null)
            {
                UserData u1 = new UserData();
                u1.email = Base64Decode(ud.email);
                u1.password = Base64Decode(ud.password);
                u1.token = Base64Decode(ud.token);
                u1.date = Base64Decode(ud.date);
                u1.expiredate = Base64Decode(ud.expiredate);
                u1.refreshtoken = Base64Decode(ud.refreshtoken);
                return u1;
            }
            return null;
        }

        /// <summary>
        /// Deletes the trace file, the user-data file and its .bak; each delete is guarded by
        /// Exists, so absent files are skipped.
        /// </summary>
        public static void Clear()
        {
            if (Exists(FullInstallFile(FileManager.TraceFile)))
            {
                File.Delete(FullInstallFile(FileManager.TraceFile));
            }
            if (Exists(FullInstallFile(FileManager.UserdataFile)))
            {
                File.Delete(FullInstallFile(FileManager.UserdataFile));
            }

            if (Exists(FullInstallFile(BakFile(FileManager.UserdataFile))))
            {
                File.Delete(FullInstallFile(BakFile(FileManager.UserdataFile)));
            }
            if (Exists(FullInstallFile(BakFile(FileManager.UserdataFile))))
            {
                File.Delete(FullInstallFile(BakFile(FileManager.UserdataFile)));
            }
        }


        /// <summary>
        /// Order matters: the old .bak is deleted first because File.Move throws when its target
        /// exists, then the current file becomes the .bak, then the new content is written, leaving
        /// at most one earlier version.
        /// </summary>
        public static void SaveProtected(object o, string filename)
        {
            //store the old file as bak
            if (Exists(BakFile(filename)))
            {
                File.Delete(FullInstallFile(BakFile(filename)));
            }
            if (Exists(filename))
            {
                File.Move(FullInstallFile(filename), FullInstallFile(BakFile(filename)));
            }
            //store the new file
            Save(o, filename);
        }

        /// <summary>
        /// Serializes by the object's runtime type, so it must be read back with that same type;
        /// the writer replaces any existing file.
        /// </summary>
        public static void Save(object o, string filename)
        {
            XmlSerializer xs = new XmlSerializer(o.GetType());
            StreamWriter sw = new StreamWriter(FullInstallFile(filename));
            xs.Serialize(sw, o);
            sw.Close();
        }

        /// <summary>
        /// Unlike Clear, no existence check is made here; File.Delete does not throw for a missing
        /// file.
        /// </summary>
        public static void Delete(string filename)
        {
            System.IO.File.Delete(FullInstallFile(filename));
        }

        public static void Save(string content, string filename)
        {
            StreamWriter sw = new StreamWriter(FullInstallFile(filename));
            sw.Write(content);
            sw.Close();
        }

        /// <summary>
        /// Returns the whole text, or "" when the file does not exist.
        /// </summary>
        public static string Load(string filename)
        {
            string content = "";
            if (System.IO.File.Exists(FullInstallFile(filename)))
            {
                StreamReader sr = new StreamReader(FullInstallFile(filename));
                content = sr.ReadToEnd();
                sr.Close();
            }
            return content;
        }

        /// <summary>
        /// Resolves the name itself, which is why SaveProtected can pass BakFile(filename)
        /// unresolved.
        /// </summary>
        public static bool Exists(string filename)
        {
            return System.IO.File.Exists(FullInstallFile(filename));
        }

        /// <summary>
        /// Uses o only as a type sample and as the result when the file is absent; on a read or
        /// parse error it logs and rethrows after finally closes the reader.
        /// </summary>
        public static object Load(object o, string filename)
        {
            StreamReader sr = null;
            if (System.IO.File.Exists(FullInstallFile(filename)))
            {
                try
                {
                    XmlSerializer xs = new XmlSerializer(o.GetType());
                    sr = new StreamReader(FullInstallFile(filename));
                    o = xs.Deserialize(sr);
                }
                catch (Exception ex)
                {
                    LogManager.Instance.LogIt("Filemanager", ex);
                    throw;
                }
                finally
                {
                    if (sr != null)
                    {
                        sr.Close();
                    }
                }
            }
            return o;
        }

        /// <summary>
        /// Swallows errors: a missing file, or a failed read or parse after logging, returns null.
        /// </summary>
        public static object Load(Type type, string filename)
        {
            StreamReader sr = null;
            object o = null;
            if (System.IO.File.Exists(FullInstallFile(filename)))
            {
                try
                {
                    XmlSerializer xs = new XmlSerializer(type);
                    sr = new StreamReader(FullInstallFile(filename));
                    o = xs.Deserialize(sr);
                }
                catch (Exception ex)
                {
                    LogManager.Instance.LogIt("Filemanager", ex);
                }
                finally
                {
                    if (sr != null)
                    {
                        sr.Close();
                    }
                }
            }
            return o;
        }

        /// <summary>
        /// For example, "Trace" resolves to the documents folder path joined with Trace.
        /// </summary>
        private static string FullInstallFile(string filename)
        {
            return System.IO.Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments), filename);
        }

        private static string BakFile(string filename)
        {
            return filename + ".bak";
        }
    }
}
