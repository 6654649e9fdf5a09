// Stand-in for Contentful.Core's rich-text Document and HtmlRenderer: a Document is the JSON node
// tree of a rich-text field (nodeType, content, value, marks, data) and HtmlRenderer writes it as
// HTML. Not Contentful's code.
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Contentful.Core.Models
{
    public class Document
    {
        [JsonProperty("nodeType")]
        public string NodeType { get; set; }

        [JsonProperty("content")]
        public List<Document> Content { get; set; } = new List<Document>();

        [JsonProperty("value")]
        public string Value { get; set; }

        [JsonProperty("marks")]
        public List<JObject> Marks { get; set; } = new List<JObject>();

        [JsonProperty("data")]
        public JObject Data { get; set; }
    }

    public class HtmlRenderer
    {
        private static readonly Dictionary<string, string> Tags = new Dictionary<string, string>
        {
            {"paragraph", "p"}, {"heading-1", "h1"}, {"heading-2", "h2"}, {"heading-3", "h3"}, {"heading-4", "h4"},
            {"heading-5", "h5"}, {"heading-6", "h6"}, {"unordered-list", "ul"}, {"ordered-list", "ol"},
            {"list-item", "li"}, {"blockquote", "blockquote"}, {"bold", "strong"}, {"italic", "em"},
            {"underline", "u"}, {"code", "code"},
        };

        public Task<string> ToHtml(Document document)
        {
            var html = new StringBuilder();
            Render(document, html);
            return Task.FromResult(html.ToString());
        }

        private static void Render(Document node, StringBuilder html)
        {
            if (node == null)
                return;
            switch (node.NodeType)
            {
                case "text":
                    var marks = node.Marks.Select(m => (string)m["type"]).Where(Tags.ContainsKey).Select(m => Tags[m]).ToList();
                    marks.ForEach(t => html.Append('<').Append(t).Append('>'));
                    html.Append(WebUtility.HtmlEncode(node.Value));
                    Enumerable.Reverse(marks).ToList().ForEach(t => html.Append("</").Append(t).Append('>'));
                    return;
                case "hr":
                    html.Append("<hr>");
                    return;
                case "hyperlink":
                    html.Append("<a href=\"").Append(WebUtility.HtmlEncode((string)node.Data?["uri"])).Append("\">");
                    node.Content.ForEach(c => Render(c, html));
                    html.Append("</a>");
                    return;
            }
            Tags.TryGetValue(node.NodeType ?? "", out var tag);
            if (tag != null)
                html.Append('<').Append(tag).Append('>');
            node.Content.ForEach(c => Render(c, html));
            if (tag != null)
                html.Append("</").Append(tag).Append('>');
        }
    }
}
