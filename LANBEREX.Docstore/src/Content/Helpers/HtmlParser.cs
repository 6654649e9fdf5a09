/*
 * Produces plain text from HTML snippets by deleting tags and replacing a fixed set of named and
 * numeric character references with the characters they stand for. Dialog and DynamicChoice use it
 * to fill their plain-text copies of prompts and choice text.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace LANBEREX.Docstore.Content.Helpers
{
    public class HtmlParser
    {
        // Removes Tags, and replaces entities not supported by iOS
        private static readonly Dictionary<string[], string> EntityReferenceMap = new Dictionary<string[], string>
        {
            {new []{"&amp;", "&#38;"}, "&"},
            {new []{"&apos;", "&#39;"}, "'"},
            {new []{"&ast;", "&#42;"}, "*"},
            {new []{"&bull;", "&bullet;", "&#8226;"}, "•"},
            {new []{"&cent;", "&#162;"}, "¢"},
            {new []{"&copysr;", "&#8471;"}, "℗"},  // R in circle
            {new []{"&deg;", "&#176;"}, "°"},
            {new []{"&frac12;", "&half;", "&#189;"}, "½"},
            {new []{"&frac13;", "&#8531;"}, "⅓"},
            {new []{"&frac14;", "&#188;"}, "¼"},
            {new []{"&frac15;", "&#8533;"}, "⅕"},
            {new []{"&frac16;", "&#8537;"}, "⅙"},
            {new []{"&frac18;", "&#8539;"}, "⅛"},
            {new []{"&frac23;", "&#8532;"}, "⅔"},
            {new []{"&frac25;", "&#8534;"}, "⅖"},
            {new []{"&frac34;", "&#190;"}, "¾"},
            {new []{"&frac35;", "&#8535;"}, "⅗"},
            {new []{"&frac38;", "&#8540;"}, "⅜"},
            {new []{"&frac45;", "&#8536;"}, "⅘"},
            {new []{"&frac56;", "&#8538;"}, "⅚"},
            {new []{"&frac58;", "&#8541;"}, "⅝"},
            {new []{"&frac78;", "&#8542;"}, "⅞"},
            {new []{"&gt;", "&#62;"}, ">"},
            {new []{"&hellip;", "&mldr;","&#8230;"}, "…"},
            {new []{"&iexcl;", "&#161;"}, "¡"},
            {new []{"&iquest;", "&#191;"}, "¿"},
            {new []{"&lt;", "&#60;"}, "<"},
            {new []{"&middot;", "&centerdot;","&#183;"}, "·"},
            {new []{"&nbsp;", "&#160;"}, " "},
            {new []{"&numero;", "&#8470;"}, "№"},
            {new []{"&pound;", "&#163;"}, "£"},
            {new []{"&quot;", "&#34;"}, "\""},
            {new []{"&reg;", "&#174;"}, "®"},
            {new []{"&sup1;", "&#185;"}, "¹"},
            {new []{"&sup2;", "&#178;"}, "²"},
            {new []{"&sup3;", "&#179;"}, "³"},
            {new []{"&tab;", "&#9;"}, "\t"},
            {new []{"&yen;", "&#165;"}, "¥"},
        };

        public static string StripHtml(string text)
        {
            // Null in gives null out, and an empty string comes back empty.
            if (text == null)
                return null;

            // The non-greedy pattern removes each tag separately; "." does not match a newline, so
            // a tag spanning lines stays. Entities are decoded after tags are gone, so "&lt;b&gt;"
            // survives as the text "<b>".
            var plainText = Regex.Replace(text, "<.+?>", string.Empty);
            // Uses a plain, case-sensitive String.Replace for each spelling. "5&deg;C" becomes
            // "5°C", while "&DEG;" and references not in the map, such as "&euro;", stay in the
            // text.
            foreach (var entityMap in EntityReferenceMap)
            {
                foreach(var entity in entityMap.Key)
                {
                    plainText = plainText.Replace(entity, entityMap.Value);
                }
            }

            return plainText;
        }
    }
}
