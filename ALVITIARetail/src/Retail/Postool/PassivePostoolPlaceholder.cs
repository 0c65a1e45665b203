/*
 * Holds a fixed snapshot of passive postool models; the constructor copies the given sequence into
 * an ImmutableArray, so later changes to the source do not show here.
 */
using System.Collections.Generic;
using System.Collections.Immutable;
using ALVITIA.DatabaseSchema;

namespace ALVITIA.Retail.Postool
{
    public class PassivePostoolPlaceholder
    {
        public readonly ImmutableArray<PostoolModel> PassivePostools;

        public PassivePostoolPlaceholder(IEnumerable<PostoolModel> passive_postools)
        {
            this.PassivePostools = passive_postools.ToImmutableArray();
        }
    }
}
