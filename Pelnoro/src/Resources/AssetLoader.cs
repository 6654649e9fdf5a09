/*
 * Loads embedded resources as text, bytes or a detached in-memory stream, and builds SkiaSharp SVG
 * images from them. Lookups without an assembly name go through GetManifestResourceStream, which
 * searches only the assembly that defines AssetLoader, matching by name suffix. LoadSvg reads the
 * SVG text with Read, optionally recolors it and adds a two-circle marker through GetRecentSvg,
 * then hands the text to SKSvg through stringToStream.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using SkiaSharp.Extended.Svg;
using Xamarin.Forms;

namespace Pelnoro.Resources
{
    /// <summary>
    /// Asset loader.
    /// </summary>
    public class AssetLoader
    {
        /// <summary>
        /// Read the specified resourceName.
        /// </summary>
        /// <param name="resourceName">Resource name.</param>
        public static string Read(string resourceName, string assemblyName = null)
        {
            // With an assembly name, the resource is looked up in that loaded assembly by its
            // exact manifest name, without the suffix matching used below; SingleOrDefault throws
            // if two loaded assemblies share that simple name.
            if (assemblyName != null)
            {
                Assembly asm = AppDomain.CurrentDomain.GetAssemblies().SingleOrDefault(assemblys => assemblys.GetName().Name == assemblyName);
                using (var stream = asm.GetManifestResourceStream(resourceName))
                {
                    using (var reader = new StreamReader(stream))
                    {
                        return reader.ReadToEnd();
                    }
                }
            }

            // Without an assembly name, the name is matched by suffix, and a missing resource
            // throws FileNotFoundException.
            using (var stream = GetManifestResourceStream(resourceName))
            {
                using (var reader = new StreamReader(stream))
                {
                    return reader.ReadToEnd();
                }
            }
        }

        /// <summary>
        /// Reads the bytes.
        /// </summary>
        /// <returns>The bytes.</returns>
        /// <param name="resourceName">Resource name.</param>
        public static byte[] ReadBytes(string resourceName)
        {
            using (var stream = GetManifestResourceStream(resourceName))
            {
                using (var memoryStream = new MemoryStream())
                {
                    // The whole resource is copied into memory before it is returned as an array.
                    stream.CopyTo(memoryStream);
                    return memoryStream.ToArray();
                }
            }
        }

        public static Stream ReadStream(string resourceName)
        {
            using (var stream = GetManifestResourceStream(resourceName))
            {
                // The copy is outside the using block, so it outlives the disposed resource
                // stream; the caller owns it and should dispose it.
                var memoryStream = new MemoryStream();
                stream.CopyTo(memoryStream);
                // CopyTo leaves the position at the end, so it is rewound for the reader to start
                // at the first byte.
                memoryStream.Position = 0;
                return memoryStream;
            }
        }

        /// <summary>
        /// Loads the svg.
        /// </summary>
        /// <returns>The svg.</returns>
        /// <param name="name">Name.</param>
        public static SKSvg LoadSvg(string name, string hexColorCode = "", string latestInjectionSite = "")
        {
            var svg = new SKSvg();
            string svgDetail = Read(name);               

            // Recoloring and marker placement run only when a color is given; with an empty color,
            // latestInjectionSite is ignored and the SVG loads unchanged.
            if (!string.IsNullOrEmpty(hexColorCode))
            {
                svgDetail = GetRecentSvg(svgDetail, hexColorCode, latestInjectionSite);                
            }

            svg.Load(stringToStream(svgDetail));
            return svg;
        }

        /// <summary>
        /// Gets the recent SVG.
        /// </summary>
        /// <returns>The recent SVG.</returns>
        /// <param name="svgDetail">Svg detail.</param>
        /// <param name="hexColorCode">Hex color code.</param>
        /// <param name="latestInjectionSite">Latest injection site.</param>
        private static string GetRecentSvg(string svgDetail, string hexColorCode, string latestInjectionSite)
        {
            var updatedSvgDetail = string.Empty;
            // Two concentric circles centred at cx=15, cy=15, followed by the closing tag, so the
            // Replace below puts them just before the end as the last drawn elements.
            var recentInjectionCircleSvg = "<circle opacity=\"1\" cx=\"15\" cy=\"15\" r=\"8.54247\" fill=\"#e37a7e\"/>\n<circle opacity=\"1\" cx=\"15\" cy=\"15\" r=\"4.45284\" fill=\"white\"/>\n</svg>";
            // If the given color equals the very-recent site color resource, the outer colour
            // stays the very-recent outer hole colour, so the later swap leaves it unchanged; any
            // other color selects the recent outer hole colour.
            var outerCircleColor = hexColorCode == (string)Application.Current.Resources["SiteRotationVeryRecentInjectionColor"] ? (string)Application.Current.Resources["VeryRecentInjectionOuterHoleColor"] : (string)Application.Current.Resources["RecentInjectionOuterHoleColor"];
            updatedSvgDetail = svgDetail.Replace("</svg>", recentInjectionCircleSvg);
            // These are plain text replacements over the whole document: every occurrence of the
            // no-injection colour becomes the given color, then every occurrence of the
            // very-recent outer hole colour becomes the chosen outer colour.
            updatedSvgDetail = updatedSvgDetail.Replace((string)Application.Current.Resources["SiteRotationNoInjectionColor"], hexColorCode);
            updatedSvgDetail = updatedSvgDetail.Replace((string)Application.Current.Resources["VeryRecentInjectionOuterHoleColor"], outerCircleColor);
            const string centerStomachTop = "CenterStomachTop";
            const string rightStomachBottom = "RightStomachBottom";
            const string centerStomachBottom = "CenterStomachBottom";
            const string leftStomachBottom = "LeftStomachBottom";
            const string rightThighMiddle = "RightThighMiddle";
            const string leftThighMiddle = "LeftThighMiddle";
            const string leftOutterButtock = "LeftOutterButtock";
            const string rightOutterButtock = "RightOutterButtock";
            const string leftArmTop = "LeftArmTop";
            const string leftInteriorButtock = "LeftInteriorButtock";
            const string rightInteriorButtock = "RightInteriorButtock";
            const string defaultXLocation = "cx=\"15\"";
            const string defaultYLocation = "cy=\"15\"";
            const string medifiedXLocation_1 = "cx=\"14\"";
            const string medifiedXLocation_2 = "cx=\"22\"";
            const string medifiedXLocation_3 = "cx=\"12\"";
            const string medifiedXLocation_4 = "cx=\"16\"";
            const string medifiedYLocation_1 = "cy=\"14\"";
            const string medifiedYLocation_2 = "cy=\"12\"";
            const string medifiedYLocation_3 = "cy=\"22\"";

            // Each site moves the marker by rewriting the centre attributes across the whole text,
            // so any other element with cx="15" or cy="15" moves too. Example: RightStomachBottom
            // turns cx="15" into cx="22" and cy="15" into cy="12"; an empty or unknown site falls
            // to default and the marker stays at 15,15.
            switch (latestInjectionSite)
            {
                case centerStomachTop:
                    updatedSvgDetail = updatedSvgDetail.Replace(defaultXLocation, medifiedXLocation_1).Replace(defaultYLocation, medifiedYLocation_1);
                    break;
                case rightStomachBottom:
                    updatedSvgDetail = updatedSvgDetail.Replace(defaultXLocation, medifiedXLocation_2).Replace(defaultYLocation, medifiedYLocation_2);
                    break;
                case centerStomachBottom:
                case leftStomachBottom:
                case rightThighMiddle:
                case leftThighMiddle:
                    updatedSvgDetail = updatedSvgDetail.Replace(defaultXLocation, medifiedXLocation_1).Replace(defaultYLocation, medifiedYLocation_2);
                    break;
                case leftOutterButtock:
                case rightOutterButtock:
                case leftArmTop:
                    // These sites shift the marker only horizontally, to cx=12; cy stays 15.
                    updatedSvgDetail = updatedSvgDetail.Replace(defaultXLocation, medifiedXLocation_3);
                    break;
                case leftInteriorButtock:
                case rightInteriorButtock:
                    updatedSvgDetail = updatedSvgDetail.Replace(defaultXLocation, medifiedXLocation_4).Replace(defaultYLocation, medifiedYLocation_3);
                    break;
                default:
                    break;
            }
            
            return updatedSvgDetail;
        }

        /// <summary>
        /// Strings to stream.
        /// </summary>
        /// <returns>The to stream.</returns>
        /// <param name="s">S.</param>
        private static Stream stringToStream(string s)
        {
            var stream = new MemoryStream();
            // StreamWriter writes UTF-8 without a byte order mark here; it is flushed but not
            // disposed, because disposing it would also close the MemoryStream being returned.
            var streamWriter = new StreamWriter(stream);
            streamWriter.Write(s);
            streamWriter.Flush();
            // Rewound so SKSvg.Load parses from the start rather than from the end of the written
            // text.
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// Gets the manifest resource stream.
        /// </summary>
        /// <returns>The manifest resource stream.</returns>
        /// <param name="resourceName">Resource name.</param>
        private static Stream GetManifestResourceStream(string resourceName)
        {
            var assembly = typeof(AssetLoader).GetTypeInfo().Assembly;
            // Matching is by suffix, ignoring case, so "icon.svg" also matches
            // "Pelnoro.Images.bigicon.svg"; when several names match, the first one returned wins.
            var matches = assembly.GetManifestResourceNames().Where(name => name.EndsWith(resourceName, StringComparison.CurrentCultureIgnoreCase));

            // No match throws FileNotFoundException carrying the requested name under the
            // ResourceName key of Data, instead of returning null.
            if (!matches.Any())
            {
                throw new FileNotFoundException("Could not find manifest resource " + resourceName)
                {
                    Data = { { "ResourceName", resourceName } }
                };
            }
            return assembly.GetManifestResourceStream(matches.First());
        }
    }
}
