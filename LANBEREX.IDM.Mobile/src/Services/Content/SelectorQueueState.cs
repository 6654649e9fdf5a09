using LANBEREX.IDM.Mobile.Model.Content;
using System;
using System.Collections.Generic;
using System.Linq;

namespace LANBEREX.IDM.Mobile.Services.Content
{
    /// <summary>
    /// Selector queue state. This is passed to an instance of IContentSelector to track it's state 
    /// between calls. 
    /// </summary>
    public class SelectorQueueState<T> where T : IDisplayedContent
    {
        /// <summary>
        /// The flavor to use with data
        /// </summary>
        protected string _flavor;

        /// <summary>
        /// The cached content. Tracks the last content returned.
        /// </summary>
        protected List<T> _cachedContent;

        /// <summary>
        /// The last update.
        /// </summary>
        protected DateTimeOffset? _lastUpdate;

        /// <summary>
        /// The current index of the list of content to use to find data.
        /// </summary>
        protected int _listIndex;

        /// <summary>
        /// The last returned content.
        /// </summary>
        protected T _lastReturnedContent;

        /// <summary>
        /// Initializes a new instance of the <see cref="SelectorQueueState"/> class.
        /// </summary>
        public SelectorQueueState()
        {
        }


        /// <summary>
        /// Gets or sets the flavor.
        /// </summary>
        /// <value>The flavor.</value>
        public string Flavor
        {
            get
            {
                return _flavor;
            }
            set
            {
                _flavor = value;
            }
        }

        /// <summary>
        /// Gets or sets the cached content. Use setters and getters below except those with @outlierCaution because <see cref="IDisplayedContent.NestedContent"/> and/or <see cref="IDisplayedContent.RelatedContent"/> may have been loaded into these objects. 
        /// </summary>
        /// <value>The cached content.</value>
        protected List<T> CachedContent
        {
            get
            {
                return _cachedContent;
            }
            set
            {
                _cachedContent = value;
            }
        }
            
        /// <summary>
        /// Gets a value indicating whether this <see cref="SelectorQueueState"/> has cached content.
        /// </summary>
        /// <value><c>true</c> if has cached content; otherwise, <c>false</c>.</value>
        public bool HasCachedContent
        {
            get
            {
                return _cachedContent != null && _cachedContent.Count > 0;
            }
        }

        /// <summary>
        /// Gets the count of the cached content or zero if null
        /// </summary>
        /// <value>The cached content count.</value>
        public int CachedContentCount
        {
            get
            {
                return _cachedContent?.Count ?? 0;
            }
        }

        /// <summary>
        /// Gets the cached content. @outlierCaution
        /// </summary>
        /// <returns>The cached content.</returns>
        public List<T> GetCachedContent()
        {
            return _cachedContent;
        }

        /// <summary>
        /// Gets the cached content. @outlierCaution
        /// </summary>
        /// <returns>The cached content.</returns>
        /// <param name="index">Index.</param>
        public T GetCachedContent(int index)
        {
            int count = CachedContentCount;

            // A negative index, an empty or null cache, or an index past the end all throw the
            // same exception.
            if (index < 0 || count == 0 || index >= count)
                throw new IndexOutOfRangeException("index out or range of CachedContent");

            return _cachedContent[index];
        }

        /// <summary>
        /// Passes all <see cref="_cachedContent"/> to recursive match function. 
        /// 
        /// @outlierCaution
        /// </summary>
        /// <param name="match">A delegate that specifies your match</param>
        public T FirstCachedContent(Func<T,bool> match)
        {
            return RecursiveFirstCachedContent(match, _cachedContent);
        }

        /// <summary>
        /// Invokes match on each element of list and recursivly on <see cref="IDisplayedContent.HasNestedContent()"/><[see cref="IDisplayedContent.NestedContent""/>
        /// </summary>
        /// <param name="match">A delegate that specifies your match</param>
        /// <param name="cachedList">The cached list to iterate over</param>
        /// <returns></returns>
        protected static T RecursiveFirstCachedContent(Func<T, bool> match, List<T> cachedList)
        {
            if(cachedList == null)
            {
                return default(T);
            }

            foreach (var item in cachedList)
            {
                if(match(item))
                {
                    return item;
                }

                if(item.HasNestedContent())
                {
                    // Nested items that are not of type T make Cast throw. A null nested list
                    // returns default.
                    List<T> nested = item.GetNestedContent()?.Cast<T>().ToList();
                    var subMatch = RecursiveFirstCachedContent(match, nested);
                    // A match equal to default(T), such as a null reference, cannot be told apart
                    // from "not found", so the search goes on.
                    if (!EqualityComparer<T>.Default.Equals(subMatch, default(T))) return subMatch;
                }
            }

            return default(T);
        }

        /// <summary>
        /// Note is uses FindIndex which only iterates one layer deep (not nested).
        /// </summary>
        /// <param name="match"></param>
        /// <returns></returns>
        public int FirstCachedContentIndex(Predicate<T> match)
        {
            if (_cachedContent == null)
                return -1;

            return _cachedContent.FindIndex(match);
        }

        /// <summary>
        /// Sets the cached content.
        /// </summary>
        /// <param name="newContent">New content.</param>
        public void SetCachedContent(IEnumerable<T> newContent)
        {
            if (newContent == null)
            {
                _cachedContent = null;
                return;
            }

            // The content is copied into a new list, so later changes to the caller's collection
            // do not affect the cache.
            _cachedContent = new List<T>(newContent);
        }

        /// <summary>
        /// Sets the Content at specified cacheIndex. This avoids losing any objects that may already be nested
        /// in this collection. 
        /// </summary>
        /// <param name="index">The index to replace content</param>
        /// <param name="content">Content.</param>
        public void SetCachedContent(int index, T content)
        {
            int count = CachedContentCount;

            if (index < 0 || count == 0 || index >= count)
                throw new IndexOutOfRangeException("index out or range of CachedContent");

            // Only the top-level slot is replaced. Other entries keep the nested content already
            // loaded into them.
            _cachedContent[index] = content;
        }

        /// <summary>
        /// Gets or sets the last update.
        /// </summary>
        /// <value>The last update.</value>
        public DateTimeOffset? LastUpdate
        {
            get
            {
                return _lastUpdate;
            }
            set
            {
                _lastUpdate = value;
            }
        }

        /// <summary>
        /// Gets or sets the index of the list.
        /// </summary>
        /// <value>The index of the list.</value>
        public int ListIndex
        {
            get
            {
                return _listIndex;
            }
            set
            {
                _listIndex = value;
            }
        }

        /// <summary>
        /// Gets or sets the last returned content.
        /// </summary>
        /// <value>The last returned content.</value>
        public T LastReturnedContent
        {
            get
            {
                return _lastReturnedContent;
            }
            set
            {
                _lastReturnedContent = value;
            }
        }

        /// <summary>
        /// Clears <see cref="CachedContent"/> and <see cref="ListIndex"/>
        /// </summary>
        public void ClearQueue()
        {
            CachedContent = null;
            // ListIndex is reset together with the content so that IsQueueCleared sees the queue
            // as cleared.
            ListIndex = 0;
        }

        /// <summary>
        /// Clears queue, last returning contetn and last returned date, essentially ready to be reused ready.
        /// </summary>
        public void ClearState()
        {
            ClearQueue();
            LastReturnedContent = default(T);
            // The flavour is kept. Only the queue, the last returned content and the update time
            // are reset.
            LastUpdate = default(DateTimeOffset?);
        }

        /// <summary>
        /// Determines whether the queue is empty by testing if the CachedContent collection and ListIndex are "empty"
        /// </summary>
        /// <returns><c>true</c> if is queue cleared; otherwise, <c>false</c>.</returns>
        public bool IsQueueCleared()
        {
            // An empty but non-null list is not treated as cleared.
            return CachedContent == null && ListIndex == 0;
        }
    }

}
