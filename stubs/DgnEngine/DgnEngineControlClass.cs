// Stand-in for the Dragon speech engine (the COM class behind DNSTools.DgnEngineControl): speaker profiles are
// folders under the speaker directory (<speaker>\current with options.ini, topics\<topic>), the installed base
// models come from BaseModels.txt beside this assembly, and the engine options (roaming) live as long as the process.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using DNSTools;

namespace DgnEngine
{
    [ComVisible(true)]
    [Guid("DE2DB781-BE83-11D1-A572-006008AAC4E2")]
    [ClassInterface(ClassInterfaceType.None)]
    [ProgId("DNSTools.DgnEngineControl")]
    public class DgnEngineControlClass : DgnEngineControl
    {
        static readonly object Sync = new object();
        static readonly Dictionary<DgnRoamingUserOptionConstants, object> Options = new Dictionary<DgnRoamingUserOptionConstants, object>();
        static string LocalDirectory = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "DgnEngine", "Users");

        string openSpeaker;
        bool modified;

        static List<string[]> BaseModels(string kind)
        {
            var file = Path.Combine(Path.GetDirectoryName(typeof(DgnEngineControlClass).Assembly.Location), "BaseModels.txt");
            return File.ReadAllLines(file).Where(l => l.Length > 0 && !l.StartsWith("#")).Select(l => l.Split('\t'))
                .Where(f => f[0] == kind).ToList();
        }

        static DgnLanguageConstants LanguageOf(string kind, string model)
        {
            var entry = BaseModels(kind).FirstOrDefault(f => f[2] == model) ?? throw new COMException("Unknown base model: " + model);
            return (DgnLanguageConstants)Enum.Parse(typeof(DgnLanguageConstants), entry[1]);
        }

        string SpeakerFolder(string speaker)
        {
            var folder = Path.Combine(SpeakerDirectory, speaker);
            if (!Directory.Exists(folder))
                throw new COMException("Unknown speaker: " + speaker);
            return folder;
        }

        public void Register(object Flags) { }

        public void UnRegister(bool LockServer) { }

        public DgnStrings Speakers => new Strings(Directory.Exists(SpeakerDirectory) ? Directory.GetDirectories(SpeakerDirectory).Select(Path.GetFileName) : Enumerable.Empty<string>());

        public DgnStrings BaseSpeakerModels => new Strings(BaseModels("speaker").Select(f => f[2]));

        public DgnStrings BaseTopicModels => new Strings(BaseModels("topic").Select(f => f[2]));

        public DgnLanguageConstants this[string BaseSpeakerModel] => LanguageOf("speaker", BaseSpeakerModel);

        public DgnLanguageConstants get_BaseTopicModelLanguage(string BaseTopicModel) => LanguageOf("topic", BaseTopicModel);

        public string SpeakerDirectory
        {
            get
            {
                lock (Sync)
                    return Options.TryGetValue(DgnRoamingUserOptionConstants.dgnruoptionRoamingUserOn, out var on) && Convert.ToBoolean(on)
                        && Options.TryGetValue(DgnRoamingUserOptionConstants.dgnruoptionMasterUserDirectory, out var master)
                        ? (string)master : LocalDirectory;
            }
            set { lock (Sync) LocalDirectory = value; }
        }

        public object get_RoamingUserOption(DgnRoamingUserOptionConstants Option)
        {
            lock (Sync)
                return Options.TryGetValue(Option, out var value) ? value
                    : Option == DgnRoamingUserOptionConstants.dgnruoptionRoamingUserOn ? (object)false : null;
        }

        public void set_RoamingUserOption(DgnRoamingUserOptionConstants Option, object Value)
        {
            lock (Sync)
                Options[Option] = Value;
        }

        public void SpeakerCreateWithDictationSourceEx(string SpeakerName, DgnDictationSourceConstants DictationSource, string BaseSpeakerModel)
        {
            LanguageOf("speaker", BaseSpeakerModel);
            var current = Path.Combine(SpeakerDirectory, SpeakerName, "current");
            if (Directory.Exists(current))
                throw new COMException("Speaker exists: " + SpeakerName);
            Directory.CreateDirectory(Path.Combine(current, "topics"));
            File.WriteAllLines(Path.Combine(current, "acoustic.ini"), new[] { "[Acoustic]", "Base Model=" + BaseSpeakerModel, "Dictation Source=" + DictationSource });
            File.WriteAllLines(Path.Combine(current, "options.ini"), new[] { "[Options]", "Skipped LME=0", "Periodic Optimizations Are Configured=1" });
            openSpeaker = SpeakerName;
            modified = true;
        }

        public void TopicCreate(string Speaker, string Topic, string TopicBasedOn)
        {
            LanguageOf("topic", TopicBasedOn);
            var topic = Path.Combine(SpeakerFolder(Speaker), "current", "topics", Topic);
            Directory.CreateDirectory(topic);
            File.WriteAllLines(Path.Combine(topic, "topic.ini"), new[] { "[Topic]", "Based On=" + TopicBasedOn });
            modified = true;
        }

        public void SpeakerTopicSelect(string Speaker, string Topic)
        {
            if (!Directory.Exists(Path.Combine(SpeakerFolder(Speaker), "current", "topics", Topic)))
                throw new COMException("Unknown topic: " + Topic);
            File.WriteAllLines(Path.Combine(SpeakerFolder(Speaker), "current", "speaker.ini"), new[] { "[Speaker]", "Topic=" + Topic });
            openSpeaker = Speaker;
            modified = true;
        }

        public bool SpeakerModified => modified;

        public void SpeakerSave()
        {
            if (openSpeaker == null)
                throw new COMException("No speaker is open.");
            modified = false;
        }

        public void SpeakerClose()
        {
            openSpeaker = null;
            modified = false;
        }

        public void SpeakerDelete(string SpeakerName)
        {
            Directory.Delete(SpeakerFolder(SpeakerName), true);
            if (openSpeaker == SpeakerName)
                SpeakerClose();
        }

        public void SpeakerExport(string SpeakerName, string DestinationDirectory, object Flags)
        {
            var source = SpeakerFolder(SpeakerName);
            foreach (var file in Directory.GetFiles(source, "*", SearchOption.AllDirectories))
            {
                var target = Path.Combine(DestinationDirectory, SpeakerName, file.Substring(source.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target, true);
            }
        }

        /// <summary>The engine's string collection.</summary>
        class Strings : DgnStrings
        {
            readonly List<string> items;

            public Strings(IEnumerable<string> items) { this.items = items.ToList(); }

            public int Count => items.Count;

            public IEnumerator GetEnumerator() => items.GetEnumerator();
        }
    }
}
