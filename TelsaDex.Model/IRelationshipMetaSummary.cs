/*
 * Relationship identity and text. The expected value depends on the DentitionStage passed in, so
 * each stage can have its own norm.
 */
using TelsaDex.Common.PhysicalQuantity;


namespace TelsaDex.Model
{
    public interface IRelationshipMetaSummary
    {
        string Id { get; set; }

        // 名称
        string Text{ get; set; }

        // 期望值(根据乳牙/恒牙获取正常值)
        IQuantity GetExpectedValue(DentitionStage stage);

        // 备注
        string Comment { get; set; }
    }
}
