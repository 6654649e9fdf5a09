/*
 * Maps content type strings to ContentTypeInfo and flavors, lists the type infos for a flavor, and
 * gives each type's title, description and icon strings.
 */
using LANBEREX.Docstore;
using LANBEREX.Docstore.Content;
using System.Collections.Generic;

namespace LANBEREX.IDM.Mobile.Services.Content
{
    public interface IContentTypeMapper
    {
        IEnumerable<ContentTypeInfo> GetContentTypeInfoForFlavor(string contentFlavor);
        ContentTypeInfo GetTypeInfo(string contentType);
        string GetFlavor(string contentType);

        string GetContentTypeTitle(ContentTypeInfo contentTypeInfo);

        string GetContentTypeDescription(ContentTypeInfo contentTypeInfo);

        string GetContentTypeIcon(ContentTypeInfo contentTypeInfo);
    }
}
