/*
 * Builds addresses for a fixed set of local services from a configuration file and sends requests
 * to them through a shared client object. Every public Get* and Post* method resolves its address
 * with GetUrl and builds a fresh header collection with DefaultHeader. It hands both, with any
 * query and post collections, to the matching client method. GetUrl and GetHostPort first call
 * OpenIni, which loads config/services.conf once into the static ini handle, adds default sections
 * for absent services and saves the file when needed. SayResponse is a separate status and text
 * pair.
 */
using System;
using System.Collections.Specialized;
using System.Xml;
using System.Xml.Serialization;
using System.Text.Json;
using System.Fire.Ini;
using System.IO;
using System.Net.ApiService;

namespace Pelnoro
{
    /// <summary>
    /// Static facade with no instance state; the only shared state is the ini handle, so the
    /// configuration read on the first address lookup serves every later call.
    /// </summary>
    public class Client
    {
        

        /// <summary>
        /// Null until the first OpenIni call, then reused for the rest of the process, so edits
        /// made to the file afterwards are not reread.
        /// </summary>
        static iniHandle ini;


        /// <summary>
        /// Each overload in this family forwards the built URL and the default headers to the
        /// like-named client method; the overloads taking query pass that collection by reference
        /// as a third argument.
        /// </summary>
        public static string GetString(eService service, string command)
        {
            return client.Get_String(GetUrl(service, command), DefaultHeader());
        }
        public static string GetString(eService service, string command, NameValueCollection query)
        {
            return client.Get_String(GetUrl(service, command), DefaultHeader(), query);
        }

        public static JsonDocument GetJson(eService service, string command)
        {
            return client.Get_Json(GetUrl(service, command), DefaultHeader());
        }
        public static JsonDocument GetJson(eService service, string command, NameValueCollection query)
        {
            return client.Get_Json(GetUrl(service, command), DefaultHeader(), query);
        }
        /// <summary>
        /// T is passed straight through to Get_Json&lt;T&gt;. For an eService value with no case in
        /// GetUrl, the URL is an empty string, and these methods forward it without checking.
        /// </summary>
        public static T GetJson<T>(eService service, string command)
        {
            return client.Get_Json<T>(GetUrl(service, command), DefaultHeader());
        }
        public static T GetJson<T>(eService service, string command, NameValueCollection query)
        {
            return client.Get_Json<T>(GetUrl(service, command), DefaultHeader(), query);
        }
        public static XmlDocument GetXml(eService service, string command)
        {
            return client.Get_Xml(GetUrl(service, command), DefaultHeader());
        }
        public static XmlDocument GetXml(eService service, string command, NameValueCollection query)
        {
            return client.Get_Xml(GetUrl(service, command), DefaultHeader(), query);
        }
        public static T GetObject<T>(eService service, string command)
        {
            return client.Get_Object<T>(GetUrl(service, command), DefaultHeader());
        }
        public static T GetObject<T>(eService service, string command, NameValueCollection query)
        {
            return client.Get_Object<T>(GetUrl(service, command), DefaultHeader(), query);
        }

        /// <summary>
        /// Post overloads mirror the Get ones: in the four-argument forms the first collection is
        /// the query and the last is the post collection, forwarded in that order after the
        /// headers.
        /// </summary>
        public static string PostString(eService service, string command, NameValueCollection post)
        {

            return client.Post_String(GetUrl(service, command), DefaultHeader(), post);
        }
        public static string PostString(eService service, string command, NameValueCollection query, NameValueCollection post)
        {
            return client.Post_String(GetUrl(service, command), DefaultHeader(), query, post);

        }
        public static JsonDocument PostJson(eService service, string command, NameValueCollection post)
        {
            return client.Post_Json(GetUrl(service, command), DefaultHeader(), post);
        }
        public static JsonDocument PostJson(eService service, string command, NameValueCollection query, NameValueCollection post)
        {
            return client.Post_Json(GetUrl(service, command), DefaultHeader(), query, post);
        }
        public static T PostJson<T>(eService service, string command, NameValueCollection post)
        {

            return client.Post_Json<T>(GetUrl(service, command), DefaultHeader(), post);
        }
        public static T PostJson<T>(eService service, string command, NameValueCollection query, NameValueCollection post)
        {

            return client.Post_Json<T>(GetUrl(service, command), DefaultHeader(), query, post);
        }
        public static XmlDocument PostXml(eService service, string command, NameValueCollection post)
        {
            return client.Post_Xml(GetUrl(service, command), DefaultHeader(), post);
        }
        public static XmlDocument PostXml(eService service, string command, NameValueCollection query, NameValueCollection post)
        {
            return client.Post_Xml(GetUrl(service, command), DefaultHeader(), query, post);
        }
        public static T PostObject<T>(eService service, string command, NameValueCollection post)
        {
            return client.Post_Object<T>(GetUrl(service, command), DefaultHeader(), post);
        }
        public static T PostObject<T>(eService service, string command, NameValueCollection query, NameValueCollection post)
        {
            return client.Post_Object<T>(GetUrl(service, command), DefaultHeader(), query, post);
        }
        /// <summary>
        /// A new collection is built on every call, so a client method that alters it cannot affect
        /// later requests; it holds DNT set to "1" and REFERER set to an empty string.
        /// </summary>
        public static NameValueCollection DefaultHeader()
        {
            return new NameValueCollection() { { "DNT", "1" }, { "REFERER", "" } };
        }

        /// <summary>
        /// Host falls back to "localhost" when empty, the colon is added only when Port is
        /// non-empty, and a slash is inserted unless Command already starts with one. Example: Host
        /// "", Port "8004", Command "say" gives "localhost:8004/say"; Host "box", Port "", Command
        /// "/v1" gives "box/v1". Command must not be null, since StartsWith is called on it.
        /// </summary>
        public static string GetUrl(eService service, string Command)
        {
            OpenIni();
            switch (service)
            {

                // Each case reads the section whose name equals the enum member, so renaming a
                // section in OpenIni needs the same change here and in GetHostPort.
                case eService.DeviceEmotion:
                    return (ini["DeviceEmotion"]["Host"].Value == "" ? "localhost" : ini["DeviceEmotion"]["Host"].Value) + (ini["DeviceEmotion"]["Port"].Value == "" ? "" : ":") + ini["DeviceEmotion"]["Port"].Value + (Command.StartsWith("/") ? "" : "/") + Command;
                case eService.Intensi:
                    return (ini["Intensi"]["Host"].Value == "" ? "localhost" : ini["Intensi"]["Host"].Value) + (ini["Intensi"]["Port"].Value == "" ? "" : ":") + ini["Intensi"]["Port"].Value + (Command.StartsWith("/") ? "" : "/") + Command;
                case eService.Sambale:
                    return (ini["Sambale"]["Host"].Value == "" ? "localhost" : ini["Sambale"]["Host"].Value) + (ini["Sambale"]["Port"].Value == "" ? "" : ":") + ini["Sambale"]["Port"].Value + (Command.StartsWith("/") ? "" : "/") + Command;
                case eService.Sozoti:
                    return (ini["Sozoti"]["Host"].Value == "" ? "localhost" : ini["Sozoti"]["Host"].Value) + (ini["Sozoti"]["Port"].Value == "" ? "" : ":") + ini["Sozoti"]["Port"].Value + (Command.StartsWith("/") ? "" : "/") + Command;
                case eService.Speech:
                    return (ini["Speech"]["Host"].Value == "" ? "localhost" : ini["Speech"]["Host"].Value) + (ini["Speech"]["Port"].Value == "" ? "" : ":") + ini["Speech"]["Port"].Value + (Command.StartsWith("/") ? "" : "/") + Command;
                case eService.Keln:
                    return (ini["Keln"]["Host"].Value == "" ? "localhost" : ini["Keln"]["Host"].Value) + (ini["Keln"]["Port"].Value == "" ? "" : ":") + ini["Keln"]["Port"].Value + (Command.StartsWith("/") ? "" : "/") + Command;
                case eService.GregorCalendus:
                    return (ini["GregorCalendus"]["Host"].Value == "" ? "localhost" : ini["GregorCalendus"]["Host"].Value) + (ini["GregorCalendus"]["Port"].Value == "" ? "" : ":") + ini["GregorCalendus"]["Port"].Value + (Command.StartsWith("/") ? "" : "/") + Command;

                // Values outside the seven members, such as (eService)7, yield an empty string
                // rather than an exception.
                default:
                    return "";
            }
        }
        /// <summary>
        /// Same host and port rules as GetUrl without the command part. Example: Host "box", Port
        /// "9000" gives "box:9000", and with both empty it gives "localhost".
        /// </summary>
        public static string GetHostPort(eService service)
        {
            OpenIni();
            switch (service)
            {

                case eService.DeviceEmotion:
                    return (ini["DeviceEmotion"]["Host"].Value == "" ? "localhost" : ini["DeviceEmotion"]["Host"].Value) + (ini["DeviceEmotion"]["Port"].Value == "" ? "" : ":") + ini["DeviceEmotion"]["Port"].Value;
                case eService.Intensi:
                    return (ini["Intensi"]["Host"].Value == "" ? "localhost" : ini["Intensi"]["Host"].Value) + (ini["Intensi"]["Port"].Value == "" ? "" : ":") + ini["Intensi"]["Port"].Value;
                case eService.Sambale:
                    return (ini["Sambale"]["Host"].Value == "" ? "localhost" : ini["Sambale"]["Host"].Value) + (ini["Sambale"]["Port"].Value == "" ? "" : ":") + ini["Sambale"]["Port"].Value;
                case eService.Sozoti:
                    return (ini["Sozoti"]["Host"].Value == "" ? "localhost" : ini["Sozoti"]["Host"].Value) + (ini["Sozoti"]["Port"].Value == "" ? "" : ":") + ini["Sozoti"]["Port"].Value;
                case eService.Speech:
                    return (ini["Speech"]["Host"].Value == "" ? "localhost" : ini["Speech"]["Host"].Value) + (ini["Speech"]["Port"].Value == "" ? "" : ":") + ini["Speech"]["Port"].Value;
                case eService.Keln:
                    return (ini["Keln"]["Host"].Value == "" ? "localhost" : ini["Keln"]["Host"].Value) + (ini["Keln"]["Port"].Value == "" ? "" : ":") + ini["Keln"]["Port"].Value;
                case eService.GregorCalendus:
                    return (ini["GregorCalendus"]["Host"].Value == "" ? "localhost" : ini["GregorCalendus"]["Host"].Value) + (ini["GregorCalendus"]["Port"].Value == "" ? "" : ":") + ini["GregorCalendus"]["Port"].Value;

                default:
                    return "";
            }
        }

        /// <summary>
        /// One-time setup shared by GetUrl and GetHostPort. Each service section missing from the
        /// file gets Host localhost and a default port: 8000 to 8005 in the order checked here, and
        /// 8010 for Keln.
        /// </summary>
        static void OpenIni()
        {
            // Sections are checked only on the first call; every later call returns here.
            if (ini != null) return;
            // Relative path, so it resolves against the current working directory rather than the
            // executable's folder.
            ini = new iniHandle(@"config/services.conf");

            // Set whenever a default section is added, so the file is rewritten only when its
            // content was extended.
            bool mustSave = false;

            if (!ini.HasCategorie("DeviceEmotion"))
            {
                // The section must be in Categories before its keys are indexed below. Only whole
                // sections are checked, so an existing section that lacks Host or Port gets no
                // default here.
                ini.Categories.Add(new iniCategorie(ini, "DeviceEmotion"));
                ini["DeviceEmotion"]["Host"].Value = "localhost";
                ini["DeviceEmotion"]["Port"].UInt16 = 8000;
                mustSave = true;
            }

            if (!ini.HasCategorie("Intensi"))
            {
                ini.Categories.Add(new iniCategorie(ini, "Intensi"));
                ini["Intensi"]["Host"].Value = "localhost";
                ini["Intensi"]["Port"].UInt16 = 8001;
                mustSave = true;
            }

            if (!ini.HasCategorie("Sambale"))
            {
                ini.Categories.Add(new iniCategorie(ini, "Sambale"));
                ini["Sambale"]["Host"].Value = "localhost";
                ini["Sambale"]["Port"].UInt16 = 8002;
                mustSave = true;
            }

            if (!ini.HasCategorie("Sozoti"))
            {
                ini.Categories.Add(new iniCategorie(ini, "Sozoti"));
                ini["Sozoti"]["Host"].Value = "localhost";
                ini["Sozoti"]["Port"].UInt16 = 8003;
                mustSave = true;
            }


            if (!ini.HasCategorie("Speech"))
            {
                ini.Categories.Add(new iniCategorie(ini, "Speech"));
                ini["Speech"]["Host"].Value = "localhost";
                ini["Speech"]["Port"].UInt16 = 8004;
                mustSave = true;
            }

            if (!ini.HasCategorie("GregorCalendus"))
            {
                ini.Categories.Add(new iniCategorie(ini, "GregorCalendus"));
                ini["GregorCalendus"]["Host"].Value = "localhost";
                ini["GregorCalendus"]["Port"].UInt16 = 8005;
                mustSave = true;
            }

            if (!ini.HasCategorie("Keln"))
            {
                ini.Categories.Add(new iniCategorie(ini, "Keln"));
                ini["Keln"]["Host"].Value = "localhost";
                ini["Keln"]["Port"].UInt16 = 8010;
                mustSave = true;
            }


            // A first run with no file saves every default, and a run that added any section saves
            // too; the non-short-circuit | evaluates File.Exists each time, with the same outcome.
            if (!File.Exists(@"config/services.conf") | mustSave)
            {
                ini.Save();
            }




        }


        /// <summary>
        /// Members must stay in step with the cases in GetUrl and GetHostPort; a member without a
        /// case makes both return an empty string.
        /// </summary>
        public enum eService
        {
            DeviceEmotion = 0x00,
            Intensi = 0x01,
            Sambale = 0x02,
            Sozoti = 0x03,
            Speech = 0x04,
            Keln = 0x05,
            GregorCalendus = 0x06,
        }

    }

    /// <summary>
    /// Both fields start as empty strings, so instances built with the parameterless or
    /// one-argument constructor expose "" instead of null until a setter assigns otherwise.
    /// </summary>
    public class SayResponse
    {

        string _status = "";
        string _text = "";

        public string Status { set => _status = value; get => _status; }
        public string Text { set => _text = value; get => _text; }

        public SayResponse() { }
        public SayResponse(string status) { _status = status; }
        public SayResponse(string status, string text) { _status = status; _text = text; }

    }
}
