/*
 * A plain data holder of five independently settable strings, with no defaults, validation or
 * behaviour; each property stays null until a caller assigns it.
 */
namespace OpenApi.Net
{
    internal class InternalHtmlSelector
    {
        public string Id
        {
            get;
            set;
        }

        public string TagName
        {
            get;
            set;
        }

        public string ClassName
        {
            get;
            set;
        }

        public string Attributes
        {
            get;
            set;
        }

        public string NotExpr
        {
            get;
            set;
        }
    }
}
