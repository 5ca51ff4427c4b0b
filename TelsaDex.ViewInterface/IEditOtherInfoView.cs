/*
 * Defines a settings view for default ruler length, prototype and dentition stage, with
 * InitPrototype supplying the prototype choices.
 */
using TelsaDex.Model;
using System.Collections.Generic;

namespace TelsaDex.ViewInterface
{
    public interface IEditOtherInfoView : IView
    {
        /// <summary>
        /// The ruler length is kept as text and checked through the CheckRuler and CheckNum events.
        /// </summary>
        string DefaultRulerLength { get; set; }

        ICephPrototype DefaultPrototype { get; set; }

        DentitionStage DefaultDentitionStage { get; set; }

        int RulerMaxLength { set; }

        event System.EventHandler<CheckEventArgs<string>> CheckRuler;

        event System.EventHandler<CheckEventArgs<string>> CheckNum;

        event System.EventHandler OK;

        /// <summary>
        /// Fills the list that DefaultPrototype is chosen from.
        /// </summary>
        void InitPrototype(IList<ICephPrototype> list);
    }
}
