/*
 * Stored defaults: ruler length in whole millimetres, default prototype and default dentition
 * stage.
 */
namespace TelsaDex.Model
{
    public interface IEnviroment
    {
        string Id { get; set; }

        int DefaultRulerByMillimetre { get; set; }

        ICephPrototype DefaultPrototype { get; set; }

        // 设置牙齿阶段
        DentitionStage DefaultDentitionStage { get; set; }
    }
}
