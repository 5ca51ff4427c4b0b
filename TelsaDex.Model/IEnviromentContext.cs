/*
 * Settings view contract over the environment defaults.
 */
using System;
using System.Collections.Generic;

namespace TelsaDex.Model
{
    public interface IEnviromentContext
    {
        /// <summary>
        /// Held as text, so raw input can go through IsValidRulerLength before use.
        /// </summary>
        string DefaultRulerLength { get; set; }

        Tuple<bool, string> IsValidRulerLength(string length);

        ICephPrototype DefaultPrototype { get; set; }

        // 默认牙齿阶段
        DentitionStage DefaultDentitionStage { get; set; }

        IEnumerable<ICephPrototype> Prototypes { get; }
    }
}
