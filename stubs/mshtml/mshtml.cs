// Stand-in for mshtml (the HTML engine of Windows, not served here): the document interfaces the
// description editor calls on the elements its browser control hands it. The engine implements
// them; nothing here does.
namespace mshtml
{
    public interface IHTMLElement
    {
        object getAttribute(string strAttributeName, int lFlags = 0);
        void setAttribute(string strAttributeName, object AttributeValue, int lFlags = 0);
        IHTMLElement parentElement { get; }
        string tagName { get; }
        string className { get; set; }
        string innerHTML { get; set; }
        string outerHTML { get; set; }
        IHTMLStyle style { get; }
        object children { get; }
    }

    public interface IHTMLElement2
    {
        IHTMLElementCollection getElementsByTagName(string v);
    }

    public interface IHTMLStyle
    {
        string border { get; set; }
        object backgroundColor { get; set; }
        string padding { get; set; }
        object verticalAlign { get; set; }
        string textAlign { get; set; }
    }

    public interface IHTMLElementCollection : System.Collections.IEnumerable
    {
        /// <summary>
        /// length is read-only in this stub, while the engine's IHTMLElementCollection also lets it
        /// be set.
        /// </summary>
        int length { get; }
        dynamic item(object name = null, object index = null);
    }

    public interface IHTMLImgElement
    {
        string src { get; set; }
        string alt { get; set; }
        int width { get; set; }
        int height { get; set; }
    }

    public interface IHTMLAnchorElement
    {
        string href { get; set; }
        string target { get; set; }
    }

    public interface IHTMLTxtRange
    {
        IHTMLElement parentElement();
        IHTMLTxtRange duplicate();
        bool inRange(IHTMLTxtRange range);
        void moveToElementText(IHTMLElement element);
        void collapse(bool start = true);
        int moveStart(string unit, int count = 1);
        int moveEnd(string unit, int count = 1);
        string text { get; set; }
        string htmlText { get; }
        void pasteHTML(string html);
        void select();
    }

    public interface IHTMLTable
    {
        IHTMLElementCollection rows { get; }
        IHTMLTableRow insertRow(int index = -1);
        void deleteRow(int index = -1);
    }

    public interface IHTMLTableRow
    {
        int rowIndex { get; }
        IHTMLElementCollection cells { get; }
        IHTMLTableCell insertCell(int index = -1);
        void deleteCell(int index = -1);
    }

    public interface IHTMLTableCell
    {
        int rowSpan { get; set; }
        int colSpan { get; set; }
        int cellIndex { get; }
        object width { get; set; }
        object height { get; set; }
    }
}
