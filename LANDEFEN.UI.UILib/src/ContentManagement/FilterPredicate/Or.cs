using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace LANDEFEN.UI.UILib.ContentManagement.FilterPredicate
{
    /// <summary>
    /// Composites predicates together with disjunction (logical or).
    /// </summary>
    public sealed class Or : APredicateCompositor
    {
        /// <summary>
        /// Constructs a new Or object that aggregates all the predicates
        /// in the given <code>IEnumerable&lt;APredicate&gt;</code> using disjunction.
        /// </summary>
        /// <param name="enumerable">The predicates to check.</param>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0")]
        public Or(IEnumerable<AFilterPredicate> enumerable)
            : base(enumerable)
        {

        }

        /// <summary>
        /// Constructs a new Or object that aggregates all the predicates
        /// given using disjunction.
        /// </summary>
        /// <param name="predicates">The predicates to check.</param>
        /// <exception cref="ArgumentNullException">Thrown when predicates == null</exception>          
        public Or(params AFilterPredicate[] predicates) : base(predicates)
        {
        }

        /// <summary>
        /// Inherited from AFilterPredicate.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected override bool IncludeObjectCore(object data)
        {
            // Starts false, so an Or with no predicates includes nothing.
            bool returnValue = false;

            foreach (AFilterPredicate pred in Predicates)
            {
                returnValue |= pred.IncludeObject(data);

                // Short circuit.
                if (returnValue == true)
                {
                    // Returns at the first true, so later predicates are not evaluated.
                    return returnValue;
                }
            }

            return returnValue;
        }
    }
}
