/*
 * Groups the people involved, split into those on and not on the peildatum, with the logged-in
 * citizen. It also holds one nullable year amount per toeslag kind.
 */
using System.Collections.Generic;

namespace SELRANEX.Net.Data.Models.Toeslagen
{
    public class InkomensModel
    {
        public bool MeldingenInBehandeling { get; set; }
        /// <summary>
        /// Both people lists start empty, so either can be enumerated without a null check.
        /// </summary>
        public List<PersoonModel> BetrokkenenOpPeildatum { get; set; } = new List<PersoonModel>();
        public List<PersoonModel> BetrokkenenNietOpPeildatum { get; set; } = new List<PersoonModel>();
        public JaarbedragenToeslagen JaarbedragenToeslagen { get; set; }
        public PersoonModel IngelogdeBurger { get; set; }
    }

    public class JaarbedragenToeslagen
    {
        /// <summary>
        /// Each amount is nullable, so a toeslag without an amount is null rather than 0.
        /// </summary>
        public int? Huurtoeslag { get; set; }
        public int? Zorgtoeslag { get; set; }
        public int? Kinderopvangtoeslag { get; set; }
        public int? KindgebondenBudget { get; set; }
    }
}
