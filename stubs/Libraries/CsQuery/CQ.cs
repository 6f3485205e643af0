// Stand-in for the CsQuery package (not served here): the CQ members this product calls, with the
// HTML parsing and the CSS selectors handed to AngleSharp. Select works on the whole document of
// the CQ, as CsQuery's does.
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;

namespace CsQuery
{
    /// <summary>
    /// Only GetAttribute and Render are declared here, while CsQuery's IDomObject has many more
    /// members, such as NodeName, which code built against this stub cannot reach.
    /// </summary>
    public interface IDomObject
    {
        string GetAttribute(string name);

        string Render();
    }

    public class CQ : IEnumerable<IDomObject>
    {
        private readonly IDocument _document;
        private readonly List<IElement> _selection;

        /// <summary>A whole page selects its root element; a fragment selects its top-level elements.</summary>
        public CQ(string html)
        {
            html = html ?? string.Empty;
            _document = new HtmlParser().ParseDocument(html);
            _selection = html.IndexOf("<html", System.StringComparison.OrdinalIgnoreCase) >= 0
                ? new List<IElement> { _document.DocumentElement }
                : _document.Body.Children.ToList();
        }

        private CQ(IDocument document, IEnumerable<IElement> selection)
        {
            _document = document;
            _selection = selection.ToList();
        }

        public CQ this[string selector] => Select(selector);

        public CQ Select(string selector)
        {
            return new CQ(_document, _document.QuerySelectorAll(selector));
        }

        public CQ Children(string selector)
        {
            return new CQ(_document, _selection.SelectMany(element => element.Children).Where(child => child.Matches(selector)));
        }

        public string Attr(string name)
        {
            return _selection.FirstOrDefault()?.GetAttribute(name);
        }

        public string Html()
        {
            return _selection.FirstOrDefault()?.InnerHtml ?? string.Empty;
        }

        public string Text()
        {
            return string.Concat(_selection.Select(element => element.TextContent));
        }

        public string RenderSelection()
        {
            return string.Concat(_selection.Select(element => element.OuterHtml));
        }

        public IEnumerator<IDomObject> GetEnumerator()
        {
            return _selection.Select(element => (IDomObject)new DomObject(element)).GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        private class DomObject : IDomObject
        {
            private readonly IElement _element;

            public DomObject(IElement element)
            {
                _element = element;
            }

            public string GetAttribute(string name)
            {
                return _element.GetAttribute(name);
            }

            public string Render()
            {
                return _element.OuterHtml;
            }
        }
    }
}
