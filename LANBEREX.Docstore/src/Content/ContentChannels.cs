/*
 * Builds and filters channel names made of a fixed prefix followed by a country. GenerateChannels
 * pairs every root with every country, optionally adds startup channels, and then CleanChannelList
 * drops names with unknown prefixes and any duplicates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
namespace LANBEREX.Docstore.Content
{
    public class ContentChannels
    {
        public const string Content_Root = "content-";
        public const string Content_Raw_Root = "content_raw-";
        public const string Content_StartUp_Root = "content_startup-";
        public const string Content_Backend_Root = "content_backend-";

        static List<string> _allChannels = new List<string>() {
			Content_Root,
			Content_Raw_Root,
			Content_StartUp_Root,
			Content_Backend_Root
		};

        public static bool IsValidChannel(string channelName)
        {
            // A prefix match using StartsWith; a null name throws.
            return _allChannels.Any(c => channelName.StartsWith(c));
        }

        public static List<string> CleanChannelList(List<string> channelList)
        {
            // RemoveAll edits the caller's list in place before Distinct returns a new list; a
            // null list is returned as null.
            var clean = channelList;
            if(channelList != null)
            {
                clean.RemoveAll(channel => {
                    return !IsValidChannel(channel);
                });
                clean = clean.Distinct().ToList();
            }
            return clean;
        }

        /// <summary>
        /// Example: roots ["content-"], countries ["US","DE"], preload true gives content-US,
        /// content-DE, content_startup-US, content_startup-DE.
        /// </summary>
        public static List<string> GenerateChannels(string[] channelRoots, bool addPreloadChans, List<string> countries)
        {
            var chans = new List<string>();
            foreach(var root in channelRoots)
            {
                ChannelHelper(root, chans, countries);
            }

            if(addPreloadChans)
            {
                ChannelHelper(Content_StartUp_Root, chans, countries);
            }
            chans = CleanChannelList(chans);
            return chans;
        }

        protected static void ChannelHelper(string root, List<string> list, List<string> countries)
        {
            foreach(var c in countries)
            {
                list.Add(root + c);
            }
        }

        public static bool IsGobal(string contentType)
        {
            // Only the exact, case-sensitive value "contentTag" counts.
            return "contentTag" == contentType;
        }
    }
}
