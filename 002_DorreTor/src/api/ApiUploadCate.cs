/*
 * Describes upload choices: a link and an array of items, each holding tid, album_id, name, cover,
 * count and detail.
 */
namespace DorreTor.api
{
    /// <summary>
    /// 上传view参数
    /// </summary>
    public class ApiUploadCate
    {
        public ApiLink link { get; set; }

        public Items[] data { get; set; }
        public class Items
        {
            public string tid { get; set; }

            public string album_id { get; set; }

            public string name { get; set; }

            public string cover { get; set; }

            /// <summary>
            /// Kept as text, so arithmetic on it needs parsing first.
            /// </summary>
            public string count { get; set; }

            public string detail { get; set; }
        }
    }
}
