using System.Diagnostics.CodeAnalysis;

namespace LANDEFEN.UI.UILib.ContentManagement.FilterPredicate
{
    /// <summary>
    /// Implements the logical equivalancy of negation.
    /// </summary>
    public sealed class Not : APredicateCompositor
    {
        /// <summary>
        /// Constructs a new Not that negates the given predicate.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "0", Justification="Uses base class")]
        public Not(AFilterPredicate filter) : base(new AFilterPredicate[] { filter })
        {

        }

        /// <summary>
        /// Inherited from AFilterPredicate.
        /// </summary>
        /// <param name="data"></param>
        /// <returns></returns>
        protected override bool IncludeObjectCore(object data)
        {
            // Only the single predicate given to the constructor is used; the loop returns on its
            // first pass.
            foreach (AFilterPredicate pred in Predicates)
            {
                return !pred.IncludeObject(data);
            }

            // Reached only when the list is empty, for example after loading a saved Not with a
            // count of zero.
            return false;
        }
    }
}
