/*
 * Holds one playlist entry for display: its position, title, stream and logo addresses, ids, type,
 * description and a loaded logo image. Both constructors copy their arguments, and the longer one
 * also sets the EPG channel id. ToString writes the entry back as a two-line playlist record.
 */
using System.Windows.Media;
using libmpv.Extensions;
using belreren.Notify;

namespace belreren.M3U.Models
{
    public class M3UEntry : NotifyPropertyBase
    {
        private ImageSource _logo;
        public M3UEntry(int index, string title, string url, string logoUrl, double logoSize, string id,
            string streamType, string descr, int useHttpTmpLink, UrlTypeEnum urlType)
        {
            Index = index;
            Title = title;
            Url = url;
            LogoUrl = logoUrl;
            LogoSize = logoSize;
            Id = id;
            StreamType = streamType;
            Description = descr;
            UseHttpTmpLink = useHttpTmpLink;
            UrlType = urlType;
        }

        public M3UEntry(int index, string title, string url, string logoUrl, double logoSize, string id,
            string streamType, string descr, int useHttpTmpLink, UrlTypeEnum urlType, string epgChannelId)
            : this(index, title, url, logoUrl, logoSize, id, streamType, descr, useHttpTmpLink, urlType)
        {
            EpgChannelId = epgChannelId;
        }

        
        public int Index { get; set; }
        public string Title { get; set; }
        public string Url { get; set; }
        public string LogoUrl { get; set; }
        public string Id { get; set; }
        public string StreamType { get; set; }
        public int UseHttpTmpLink { get; set; }
        public string Description { get; set; }
        public double LogoSize { get; set; }
        public string EpgChannelId { get; set; }

        /// <summary>
        /// Only Logo raises a change notification, so the view updates when the image arrives. A
        /// null value is ignored, so a loaded logo cannot be cleared through this setter.
        /// </summary>
        public ImageSource Logo {
            get => _logo;
            set {
                if (value != null) {
                    _logo = value;
                    OnPropertyRaised("Logo");
                }
            }
        }

        public UrlTypeEnum UrlType { get; set; }

        /// <summary>
        /// Joins the ExtInfPrefix plus Title and the Url with the shared newline, so a Title of
        /// News gives the prefix followed by News, then the Url on the next line. No logo, id or
        /// other field is written.
        /// </summary>
        public override string ToString()
        {
            return string.Join(StringExtensions.NewLine, LookupStrings.ExtInfPrefix + Title, Url);
        }
    }
}
