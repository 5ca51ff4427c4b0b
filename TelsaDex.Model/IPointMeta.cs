/*
 * Landmark description. IPrototypeExtension sorts points by GroupId, then Sequence, and groups
 * them by GroupId.
 */
namespace TelsaDex.Model
{
    // 定点信息
    public interface IPointMeta
    {
        string Id { get; set; }

        // 定点名称
        string Text { get; set; }

        // 组
        int GroupId { get; set; }
        
        // 组内序列
        int Sequence { get; set; }

        // 备注
        string Comment { get; set; }
    }
}
