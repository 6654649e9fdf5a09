/*
 * Builds a display card for one content item by adding image, title, author, reading time and an
 * external link to DisplayedContent. The two-argument constructor first fills defaults from the
 * ContentItem. It lets the ArticleDoc override them only when the article has a Title. Equality
 * adds ImageUrl, Title and ExternalUrl to the base comparison, while hashing uses only Id.
 */
using System;
using LANBEREX.Docstore.Content;

namespace LANBEREX.IDM.Mobile.Model.Content
{
    public class ContentThumbnail : DisplayedContent
    {
        public string ImageUrl { get; set; }

        public string Title { get; set; }

        public string Author { get; set; }

        public string AuthorLogoUrl { get; set; }

        public int ReadingTime { get; set; }

        public string ExternalUrl { get; set; }

        public bool IsViewed { get; set; }

        /// <summary>
        /// True only when ExternalUrl has non-whitespace text. The two-argument constructor sets it
        /// to null, so this stays false unless ExternalUrl is assigned later.
        /// </summary>
        public bool LeadsToExternalContent => !String.IsNullOrWhiteSpace(ExternalUrl);

        public ContentThumbnail() { }

        public ContentThumbnail(ContentItem item, ArticleDoc article)
        {
            this.ContentItem = item;
            this.Id = item?.ContentId;

            this.ImageUrl = null;
            this.Headline = item?.ContentType;
            this.Title = item?.ContentId;
            this.ExternalUrl = null;

            // Without a titled article the card keeps ContentType as headline and ContentId as
            // title, Author stays null and ReadingTime stays 0. Headline always comes from the
            // item.
            if (article != null && article.Title != null)
            {
                this.Author = article.Author;
                this.AuthorLogoUrl = article.AuthorLogoUrl;
                this.ReadingTime = article.ReadingTime;

                this.Title = article.Title;
                this.ImageUrl = article.HeroImageUrl;
            }
        }

        public override bool Equals(object obj)
        {
            if (!(obj is ContentThumbnail c))
            {
                return false;
            }

            return base.Equals(c)
                   && this.ImageUrl == c.ImageUrl
                   && this.Title == c.Title
                   && this.ExternalUrl == c.ExternalUrl;
        }

        public override int GetHashCode()
        {
            int hash = Id?.GetHashCode() ?? 0;

            return hash;
        }
    }
}
