using System.Collections.Generic;
using System.Linq;
using ALVITIA.DatabaseSchema;
using ALVITIA.Forms;
using ALVITIA.Models;

namespace ALVITIA.Framework
{
    /// <summary>
    /// Images and rows on select options: the image of a downloaded file found by its guid (or
    /// by the table and filter it was indexed under), and the parameter names under which an
    /// option carries the row it stands for.
    /// </summary>
    public static class OptionExtensions
    {
        public static class VALUES
        {
            /// <summary>
            /// The model the option stands for.
            /// </summary>
            public const string OBJECT = "OBJECT";
            /// <summary>
            /// The list item showing that model.
            /// </summary>
            public const string ITEM = "ITEM";
        }

        public static Option AddImageByGuid<T>(this global::Wrapper wrapper, Option option, string guid, ImageResource default_image) where T : Model
        {
            return wrapper.AddImageByGuid<T>(option, new[] { guid }, default_image);
        }

        /// <summary>
        /// Gives the option the image of the first guid whose file is on the device, otherwise
        /// the default image (none when that is null).
        /// </summary>
        public static Option AddImageByGuid<T>(this global::Wrapper wrapper, Option option, IEnumerable<string> guids, ImageResource default_image) where T : Model
        {
            var helper = wrapper.Get<IndexedFileHelper>();
            var image = (guids ?? Enumerable.Empty<string>())
                .Where(guid => !string.IsNullOrEmpty(guid))
                .Select(guid => helper.GetImage(FileLookupMode.DefaultNull, (typeof(T), guid)))
                .FirstOrDefault(found => found != null) ?? default_image;
            return option.SetImage(image);
        }

        public static Option AddImageByGuid<T>(this Option option, global::Wrapper wrapper, string guid, ImageResource default_image) where T : Model
        {
            return wrapper.AddImageByGuid<T>(option, guid, default_image);
        }

        public static Option AddImageByGuid<T>(this Option option, global::Wrapper wrapper, IEnumerable<string> guids, ImageResource default_image) where T : Model
        {
            return wrapper.AddImageByGuid<T>(option, guids, default_image);
        }

        /// <summary>
        /// Images of type rows are file rows.
        /// </summary>
        public static Option AddImageByGuid(this Option option, global::Wrapper wrapper, string guid, ImageResource default_image)
        {
            return wrapper.AddImageByGuid<FileModel>(option, guid, default_image);
        }

        public static Option AddImageByGuid(this Option option, global::Wrapper wrapper, IEnumerable<string> guids, ImageResource default_image)
        {
            return wrapper.AddImageByGuid<FileModel>(option, guids, default_image);
        }

        /// <summary>
        /// Gives the option the image filed for a group of a table, e.g. table "list_type_postool"
        /// and filter "division_id=3": a file row with that table as file_group and the filter as
        /// file_param_1. Without such a file the default image (none when null) is used.
        /// </summary>
        public static Option AddIndexedImage(this global::Wrapper wrapper, Option option, string table_name, string filter, ImageResource default_image = null)
        {
            var guids = wrapper.Get<FileService>()
                .GetBy(file => file.file_group == table_name && file.file_param_1 == filter)
                .Select(file => file.guid);
            return wrapper.AddImageByGuid<FileModel>(option, guids, default_image);
        }

        private static Option SetImage(this Option option, ImageResource image)
        {
            if (image != null)
            {
                option[typeof(ImageResource).FullName] = image;
            }
            return option;
        }
    }
}
