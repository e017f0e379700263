// Small stand-in for VkNet.VkApi and its Photo, Docs and Wall categories, written here from the one caller
// (Commands/Scenarios.cs, SharingVKCommand), not the maker's code. The VK sign-in and sharing service is not rebuilt:
// Authorize, and every call that would reach VK, throws NotSupportedException with a plain message, which the
// caller shows in its error window. Nothing is signed in, uploaded or posted.
using System;
using System.Collections.ObjectModel;
using Microsoft.Extensions.DependencyInjection;
using VkNet.Categories;
using VkNet.Model;

namespace VkNet
{
    public class VkApi
    {
        internal const string NotAvailableMessage = "Sharing to VK is not available in this build: it has no VK client.";

        public VkApi(IServiceCollection serviceCollection = null)
        {
        }

        public PhotoCategory Photo { get; } = new PhotoCategory();

        public DocsCategory Docs { get; } = new DocsCategory();

        public WallCategory Wall { get; } = new WallCategory();

        public void Authorize(ApiAuthParams @params)
        {
            throw new NotSupportedException(NotAvailableMessage);
        }
    }
}

namespace VkNet.Categories
{
    using VkNet.Model.Attachments;
    using VkNet.Model.RequestParams;

    public class PhotoCategory
    {
        public UploadServerInfo GetWallUploadServer()
        {
            throw new NotSupportedException(VkApi.NotAvailableMessage);
        }

        public ReadOnlyCollection<Photo> SaveWallPhoto(string response)
        {
            throw new NotSupportedException(VkApi.NotAvailableMessage);
        }
    }

    public class DocsCategory
    {
        public UploadServerInfo GetWallUploadServer()
        {
            throw new NotSupportedException(VkApi.NotAvailableMessage);
        }

        public ReadOnlyCollection<Attachment> Save(string file, string title, string tags)
        {
            throw new NotSupportedException(VkApi.NotAvailableMessage);
        }
    }

    public class WallCategory
    {
        public long Post(WallPostParams @params)
        {
            throw new NotSupportedException(VkApi.NotAvailableMessage);
        }
    }
}
