/*
 * Exposes the environment's default dentition stage, default prototype and default ruler length
 * for editing, writing each change straight through to the wrapped IEnviroment. It also lists the
 * prototypes available to choose from.
 */
using System;
using System.Collections.Generic;

using TelsaDex.Model;

namespace TelsaDex.BLL
{
    internal class EnviromentContext : IEnviromentContext
    {
        public EnviromentContext(IEnviroment enviroment, IEnumerable<ICephPrototype> prototypes)
        {
            if (enviroment == null) throw new ArgumentNullException(nameof(enviroment));
            if (prototypes == null) throw new ArgumentNullException(nameof(prototypes));

            this.Enviroment = enviroment;
            this.Prototypes = prototypes;
        }

        protected IEnviroment Enviroment { get; set; }

        public DentitionStage DefaultDentitionStage
        {
            get { return this.Enviroment.DefaultDentitionStage; }
            set { this.Enviroment.DefaultDentitionStage = value; }
        }

        public ICephPrototype DefaultPrototype
        {
            get { return this.Enviroment.DefaultPrototype; }
            set { this.Enviroment.DefaultPrototype = value; }
        }

        /// <summary>
        /// The ruler length is stored as whole millimetres but edited as text. The setter uses
        /// Convert.ToInt32, which throws on non-numeric text, so callers should check the value
        /// with IsValidRulerLength first.
        /// </summary>
        public string DefaultRulerLength
        {
            get { return this.Enviroment.DefaultRulerByMillimetre.ToString(); }
            set { this.Enviroment.DefaultRulerByMillimetre = Convert.ToInt32(value); }
        }

        public IEnumerable<ICephPrototype> Prototypes { get; protected set; }

        public Tuple<bool, string> IsValidRulerLength(string length)
        {
            if (!string.IsNullOrEmpty(length))
            {
                int rulerLength;
                // Only integers from 1 to 99 are accepted. "25" passes, while "0", "100", "2.5"
                // and empty text all fail with the same message.
                if (int.TryParse(length, out rulerLength) && rulerLength > 0 && rulerLength < 100)
                {
                    return new Tuple<bool, string>(true, string.Empty);
                }
            }
            
            return new Tuple<bool, string>(false, "标尺默认值不可以为空！");
        }
    }
}
