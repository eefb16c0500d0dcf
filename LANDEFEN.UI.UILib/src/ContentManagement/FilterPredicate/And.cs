using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace LANDEFEN.UI.UILib.ContentManagement.FilterPredicate
{
    /// <summary>
    /// Composites predicates together with conjunction (logical and).
    /// </summary>
    public sealed class And : APredicateCompositor
    {
        /// <summary>
        /// Constructs a new And object that aggregates all the predicates
        /// in the given <code>IEnumerable&lt;APredicate&gt;</code> using conjunction.
        /// </summary>
        /// <param name="enumerable">The predicates to check.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public And(IEnumerable<AFilterPredicate> enumerable)
            : base(enumerable)
        {
        }

        /// <summary>
        /// Constructs a new And object that aggregates all the predicates
        /// given using conjunction.
        /// </summary>
        /// <param name="predicates">The predicates to check.</param>
        /// <exception cref="ArgumentNullException">Thrown when predicates == null</exception>        
        public And(params AFilterPredicate[] predicates) : base(predicates)
        {
        }

        /// <summary>
        /// Inherited from AFilterPredicate.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected override bool IncludeObjectCore(object data)
        {
            // Starts true, so an And with no predicates includes everything.
            bool returnValue = true;

            foreach (AFilterPredicate pred in Predicates)
            {
                returnValue &= pred.IncludeObject(data);

                // Short circuit.
                if (returnValue == false)
                {
                    // Returns at the first false, so later predicates are not evaluated.
                    return returnValue;
                }
            }

            return returnValue;
        }
    }
}
