/*
 * Stores phrases with mood bit flags and numeric tag ids and picks one at random by mood and tags.
 * ContentEntry holds a text, an eMood mask and a list of tag ids. Contents keeps a public entry
 * list, a list of tag names whose positions serve as the ids, and a Random. Add updates an
 * existing entry with the same text case-insensitively, or appends one. The string getText
 * overloads turn mood names into flags with GetMood and tag names into ids, then delegate to the
 * eMood overloads that do the filtering.
 */
using System;
using System.Collections.Generic;

namespace Pelnoro.Speech.text
{
    /// <summary>
    /// Tags added through AddTag stay unique, but the array constructor and the Tags setter copy
    /// the given array as is, duplicates included.
    /// </summary>
    public class ContentEntry
    {

        private eMood _mood;
        private string _text;
        private List<ushort> _tags;
        private List<ushort> _optionalTags;
        private float _score;


        public ContentEntry(string Text)
        {
            _text = Text; _mood = eMood.All; _tags = new List<ushort>();
        }

        public ContentEntry(string Text, eMood Mood)
        {
            _text = Text; _mood = Mood; _tags = new List<ushort>();
        }

        /// <summary>
        /// Tags must not be null, since building a List from a null array throws
        /// ArgumentNullException.
        /// </summary>
        public ContentEntry(string Text, eMood Mood, ushort[] Tags)
        {
            _text = Text; _mood = Mood; _tags = new List<ushort>(Tags);
        }


        public void AddTag(ushort s)
        {
            if (!_tags.Contains(s))
            {
                _tags.Add(s);
            }
        }
        public int TagCount
        {
            get { return _tags.Count; }
        }
        /// <summary>
        /// List.Remove drops only the first occurrence, so a tag copied in twice is still present
        /// after one call.
        /// </summary>
        public void RemoveTag(ushort tag)
        {
            _tags.Remove(tag);
        }

        /// <summary>
        /// The getter returns a new array and the setter copies its input, so callers never share
        /// the internal list; assigning null throws.
        /// </summary>
        public ushort[] Tags
        {
            get { return _tags.ToArray(); }
            set { _tags = new List<ushort>(value); }
        }
     

        public string Text
        {
            get { return _text; }
            set { _text = value; }
        }
        public eMood Mood
        {
            get
            {
                return _mood;
            }
            set { _mood = value; }
        }

        public bool HasTags(ushort tag)
        {

            return _tags.Contains(tag);
        }


        /// <summary>
        /// Every given id must be present; an empty array returns true, so it matches any entry.
        /// </summary>
        public bool HasTags(ushort[] tags)
        {
            foreach (ushort tag in tags) if (!_tags.Contains(tag)) return false;
            return true;
        }

        public override string ToString()
        {
            return _text;
        }
    }

    /// <summary>
    /// Entries is public and can be changed directly, which bypasses the trimming and merging done
    /// by Add.
    /// </summary>
    public class Contents
    {


        public List<ContentEntry> Entries = new List<ContentEntry>();
        /// <summary>
        /// One generator per instance; Next(0, n) yields 0 to n-1, so each candidate has an equal
        /// chance.
        /// </summary>
        Random rnd = new Random();


        /// <summary>
        /// An entry's ushort tag is the index of its name in this list, so reordering or replacing
        /// the list through Tags changes which entries a name matches.
        /// </summary>
        List<string> _tags = new List<string>();
        List<string> _optionalTags = new List<string>();


        /// <summary>
        /// None skips mood filtering and picks from all entries; with Entries empty, Next(0, 0)
        /// returns 0 and indexing throws ArgumentOutOfRangeException. Otherwise an entry qualifies
        /// when its Mood shares any bit with CategoryId: a sad|lonely query matches an entry marked
        /// sad, and an entry marked All matches every non-None query. No match returns "".
        /// </summary>
        public string getText(eMood CategoryId)
        {

            List<ContentEntry> fentries = new List<ContentEntry>();

            if (CategoryId == eMood.None)
            {
                return Entries[rnd.Next(0, Entries.Count)].Text;

            }

            foreach (ContentEntry entry in Entries) if ((entry.Mood & CategoryId) > 0) fentries.Add(entry);
            if (fentries.Count > 0)
            {
                return fentries[rnd.Next(0, fentries.Count)].Text;

            }

            return "";
        }


        /// <summary>
        /// Like the mood-only overload but the entry must also carry Tag; None still ignores the
        /// tag and picks from all entries.
        /// </summary>
        public string getText(eMood CategoryId, ushort Tag)
        {

            List<ContentEntry> fentries = new List<ContentEntry>();

            if (CategoryId == eMood.None)
            {
                return Entries[rnd.Next(0, Entries.Count)].Text;

            }

            foreach (ContentEntry entry in Entries) if ((entry.Mood & CategoryId) > 0 && entry.HasTags(Tag)) fentries.Add(entry);
            if (fentries.Count > 0)
            {
                return fentries[rnd.Next(0, fentries.Count)].Text;

            }

            return "";
        }


        /// <summary>
        /// An entry must share a mood bit and carry every id in Tag; an empty Tag array reduces
        /// this to mood-only filtering.
        /// </summary>
        public string getText(eMood CategoryId, ushort[] Tag)
        {

            List<ContentEntry> fentries = new List<ContentEntry>();

            if (CategoryId == eMood.None)
            {
                return Entries[rnd.Next(0, Entries.Count)].Text;
            }

            foreach (ContentEntry entry in Entries) if ((entry.Mood & CategoryId) > 0 && entry.HasTags(Tag)) fentries.Add(entry);
            if (fentries.Count > 0)
            {
                return fentries[rnd.Next(0, fentries.Count)].Text;
            }

            return "";
        }
        /// <summary>
        /// Tags is a '|'-separated list of names. Example: with tag names {"greeting","night"}, "
        /// Night | foo" yields "Night" and "foo"; "Night" matches index 1 ignoring case and "foo"
        /// is dropped, so entries need tag 1. If no name resolves, it falls back to mood-only
        /// selection.
        /// </summary>
        public string getText(eMood CategoryId, string Tags)
        {
            if (Tags == "") return getText(CategoryId);

            List<ushort> ltags = new List<ushort>();
            string[] atags = Tags.Split('|', StringSplitOptions.RemoveEmptyEntries);


            foreach (string t in atags)
            {
                string tag = t.Trim();
                int idx = _tags.FindIndex(x => string.Equals(x, tag, StringComparison.OrdinalIgnoreCase));
                // Whitespace-only pieces survive RemoveEmptyEntries and trim to "", so this check
                // keeps them from matching an empty name in the list.
                if (tag != "" && idx >= 0) ltags.Add((ushort)idx);
            }

            if (ltags.Count > 0) return getText(CategoryId, ltags.ToArray());
            else return getText(CategoryId);
        }

        /// <summary>
        /// Same tag parsing as the eMood overload; Category is converted through GetMood by the
        /// overload it delegates to.
        /// </summary>
        public string getText(string Category, string Tags)
        {
            if (Tags == "") return getText(Category);

            List<ushort> ltags = new List<ushort>();
            string[] atags = Tags.Split('|', StringSplitOptions.RemoveEmptyEntries);

            foreach (string t in atags)
            {
                string tag = t.Trim();
                int idx = _tags.FindIndex(x => string.Equals(x, tag, StringComparison.OrdinalIgnoreCase));
                if (tag != "" && idx >= 0) ltags.Add((ushort)idx);
            }

            if (ltags.Count > 0) return getText(Category, ltags.ToArray());
            else return getText(Category);
        }

        public string getText(string Category)
        {
            return getText(GetMood(Category));
        }

        public string getText(string Category, ushort tag)
        {
            return getText(GetMood(Category), tag);
        }

        public string getText(string Category, ushort[] tags)
        {
            return getText(GetMood(Category), tags);
        }



        /// <summary>
        /// Splits on '|', lowercases and trims each word, and ORs in the matching flags; unknown
        /// words add nothing. Example: "Sad| sleep" gives sad|sleepy = 0x2200. A string with no
        /// known word, including "all", gives None, which makes getText pick from every entry.
        /// </summary>
        protected eMood GetMood(string Category)
        {
            eMood ret = eMood.None;
            string[] args = Category.Split('|');

            foreach (string arg in args)
            {
                // "mad", "sleep" and "sozial" are accepted as aliases; other words must match a
                // case label exactly, spelling included.
                switch (arg.ToLower().Trim())
                {
                    case "angry":
                    case "mad":
                        ret |= eMood.angry;
                        break;
                    case "annoyed":
                        ret |= eMood.annoyed;
                        break;
                    case "aroused":
                        ret |= eMood.aroused;
                        break;
                    case "bored":
                        ret |= eMood.bored;
                        break;
                    case "compfortable":
                        ret |= eMood.compfortable;
                        break;
                    case "depressive":
                        ret |= eMood.depressive;
                        break;
                    case "energy":
                        ret |= eMood.energy;
                        break;
                    case "excited":
                        ret |= eMood.excited;
                        break;
                    case "exhausted":
                        ret |= eMood.exhausted;
                        break;
                    case "freezy":
                        ret |= eMood.freezy;
                        break;
                    case "funny":
                        ret |= eMood.funny;
                        break;
                    case "happyness":
                        ret |= eMood.happyness;
                        break;
                    case "hot":
                        ret |= eMood.hot;
                        break;
                    case "humanity":
                        ret |= eMood.humanity;
                        break;
                    case "hungry":
                        ret |= eMood.hungry;
                        break;
                    case "intelligent":
                        ret |= eMood.intelligent;
                        break;
                    case "irritated":
                        ret |= eMood.irritated;
                        break;
                    case "lonely":
                        ret |= eMood.lonely;
                        break;
                    case "naiv":
                        ret |= eMood.naiv;
                        break;
                    case "playful":
                        ret |= eMood.playful;
                        break;
                    case "sad":
                        ret |= eMood.sad;
                        break;
                    case "shy":
                        ret |= eMood.shy;
                        break;
                    case "sleepy":
                    case "sleep":
                        ret |= eMood.sleepy;
                        break;
                    case "soziality":
                    case "sozial":
                        ret |= eMood.soziality;
                        break;
                    case "temperate":
                        ret |= eMood.temperate;
                        break;
                    case "toloud":
                        ret |= eMood.toLoud;
                        break;
                    case "toquiet":
                        ret |= eMood.toQuiet;
                        break;
                    case "usefull":
                        ret |= eMood.usefull;
                        break;
                    case "useless":
                        ret |= eMood.useless;
                        break;
                    default:
                        break;
                }
            }

            return ret;

        }



        /// <summary>
        /// The new text is trimmed and lowercased, then compared with each stored text lowercased
        /// but not trimmed. A match keeps its original wording and has Mood and Tags replaced;
        /// otherwise the trimmed text is appended. Every path returns true.
        /// </summary>
        public bool Add(string Text, eMood Mood, ushort[] Tags)
        {
            string t = Text.ToLower().Trim();

            foreach (ContentEntry entry in Entries)
            {
                if (entry.Text.ToLower() == t)
                {
                    entry.Mood = Mood;
                    entry.Tags = Tags;
                    return true;
                }
            }
            Entries.Add(new ContentEntry(Text.Trim(), Mood, Tags));

            return true;
        }


        /// <summary>
        /// Same merge, with Mood parsed by GetMood; a string with no known word stores None, which
        /// no non-None query matches.
        /// </summary>
        public bool Add(string Text, string Mood, ushort[] Tags)
        {
            string t = Text.ToLower().Trim();

            foreach (ContentEntry entry in Entries)
            {
                if (entry.Text.ToLower() == t)
                {
                    entry.Mood = GetMood(Mood);
                    entry.Tags = Tags;
                    return true;
                }
            }

            Entries.Add(new ContentEntry(Text.Trim(), GetMood(Mood), Tags));

            return true;
        }


        /// <summary>
        /// Without tags, a matched entry keeps its current tags and only its mood changes, and a
        /// new entry starts with none.
        /// </summary>
        public bool Add(string Text, eMood Mood)
        {
            string t = Text.ToLower().Trim();

            foreach (ContentEntry entry in Entries)
            {
                if (entry.Text.ToLower() == t)
                {
                    entry.Mood = Mood;
                    return true;
                }
            }
            Entries.Add(new ContentEntry(Text.Trim(), Mood));

            return true;

        }


        public bool Add(string Text, string Mood)
        {
            string t = Text.ToLower().Trim();

            foreach (ContentEntry entry in Entries)
            {
                if (entry.Text.ToLower() == t)
                {
                    entry.Mood = GetMood(Mood);
                    return true;
                }
            }

            Entries.Add(new ContentEntry(Text.Trim(), GetMood(Mood)));

            return true;
        }


        /// <summary>
        /// Both directions copy, so later edits to the assigned or returned array leave tag lookups
        /// unchanged.
        /// </summary>
        public string[] Tags
        {
            set
            {
                _tags = new List<string>(value);
            }
            get { return _tags.ToArray(); }
        }

        public string[] OptionalTags
        {
            set
            {
                _optionalTags = new List<string>(value);
            }
            get { return _optionalTags.ToArray(); }
        }


    }

    /// <summary>
    /// Each named mood is a single bit, so masks combine with |. All, 0x7FFFFFFF, sets every bit of
    /// a positive int and so covers every named mood. All values stay positive, which the &gt; 0
    /// tests in getText rely on.
    /// </summary>
    [Flags]
    public enum eMood : int
    {
        None = 0x00,
        angry = 0x01,
        aroused = 0x02,
        hungry = 0x04,
        happyness = 0x08,
        funny = 0x10,
        annoyed = 0x20,
        irritated = 0x40,
        bored = 0x80,
        intelligent = 0x100,
        sleepy = 0x200,
        energy = 0x400,
        exhausted = 0x800,
        depressive = 0x1000,
        sad = 0x2000,
        useless = 0x4000,
        usefull = 0x8000,
        compfortable = 0x10000,
        temperate = 0x20000,
        shy = 0x40000,
        excited = 0x80000,
        toLoud = 0x100000,
        toQuiet = 0x200000,
        playful = 0x400000,
        naiv = 0x800000,
        freezy = 0x1000000,
        hot = 0x2000000,
        humanity = 0x4000000,
        lonely = 0x8000000,
        soziality = 0x10000000,

        All = 0x7FFFFFFF
    }



}
