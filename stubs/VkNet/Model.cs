// Small stand-in for the VkNet model classes that SharingVKCommand (Commands/Scenarios.cs) fills or reads, written
// here from that caller, not the maker's code: plain data holders, sent nowhere.
using System;
using System.Collections.Generic;

namespace VkNet.Enums.Filters
{
    public class Settings
    {
        public static readonly Settings All = new Settings();
    }
}

namespace VkNet.Model
{
    public class ApiAuthParams
    {
        public int ApplicationId { get; set; }

        public string Login { get; set; }

        public string Password { get; set; }

        public Enums.Filters.Settings Settings { get; set; }
    }

    public class UploadServerInfo
    {
        public Uri UploadUrl { get; set; }
    }
}

namespace VkNet.Model.Attachments
{
    public abstract class MediaAttachment
    {
    }

    public class Photo : MediaAttachment
    {
    }

    public class Attachment
    {
        public MediaAttachment Instance { get; set; }
    }
}

namespace VkNet.Model.RequestParams
{
    using VkNet.Model.Attachments;

    public class WallPostParams
    {
        public string Message { get; set; }

        public IEnumerable<MediaAttachment> Attachments { get; set; }

        public long? OwnerId { get; set; }
    }
}
