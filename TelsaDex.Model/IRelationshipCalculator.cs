/*
 * Computes a project's relationship values as quantities keyed by string.
 */
using System.Collections.Generic;
using TelsaDex.Common.PhysicalQuantity;


namespace TelsaDex.Model
{
    public interface IRelationshipCalculator
    {
        // 根据工程所分析出的结果
        Dictionary<string, IQuantity> CalcAllRelationship(ICephProject project);
    }
}
