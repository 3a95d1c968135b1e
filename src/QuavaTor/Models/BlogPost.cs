/*
 * Holds one syndicated feed entry; Content stores the full text privately but always reads back a
 * shortened form.
 */
using System;
using System.Web;

namespace QuavaTor.Models
{
    public class BlogPost
    {
        public string Title { get; set; }
        public string Content
        {
            get
            {
                // A 100-character text returns its first 40 plus "...", and a 10-character text
                // returns all 10 plus "...".
                int len = 40;
                if (_content.Length < len) len = _content.Length;
                return _content.Substring(0, len) + "...";
            }
            set
            {
                _content = value;
            }
        }
        private string _content;
        public string Link { get; set; }
        public DateTime PublishedDate { get; set; }
        public string Author { get; set; }
    }
}
