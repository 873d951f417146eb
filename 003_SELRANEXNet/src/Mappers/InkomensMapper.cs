/*
 * Builds the income overview model from an InkomensModelDto: the yearly amounts per toeslag, plus
 * PersoonModel lists of the betrokkenen on and not on the peildatum. Once both lists exist,
 * MapIngelogdeBurger moves the person whose BSN matches the request parameters out of them into
 * IngelogdeBurger. The lists then hold only the other betrokkenen.
 */
using SELRANEX.Net.Data.Models.Toeslagen;
using SELRANEX.Net.Helpers;
using SELRANEX.Net.Resources;
using SELRANEX.Net.Services.Backend.ApiModel.KBD;
using System.Collections.Generic;
using System.Linq;

namespace SELRANEX.Net.Mappers
{
    public class InkomensMapper
    {
        public static InkomensModel MapInkomens(InkomensModelDto inkomensDto)
        {
            var result = new InkomensModel
            {
                MeldingenInBehandeling = inkomensDto.inkomens.heeftMeldingenInBehandeling,
                JaarbedragenToeslagen = MapJaarbedragen(inkomensDto.inkomens),
                BetrokkenenOpPeildatum = MapBetrokkenen(inkomensDto.inkomens),
                BetrokkenenNietOpPeildatum = MapBetrokkenenNietOpPeildatum(inkomensDto.inkomens),
            };

            // This must run after the object initializer, because it searches and edits the two
            // lists created there.
            result.IngelogdeBurger = MapIngelogdeBurger(inkomensDto.inkomens, result);

            return result;
        }

        /// <summary>
        /// Searches the on-peildatum list first, then the not-on-peildatum list, and removes the
        /// first match from the list it was found in. Example: if the BSN appears in both lists,
        /// only the on-peildatum entry is taken and the other one stays. If nothing matches, null
        /// is returned and both lists stay unchanged.
        /// </summary>
        private static PersoonModel MapIngelogdeBurger(InkomensDto inkomensDto, InkomensModel result)
        {
            var ingelogdeBurgerBsn = inkomensDto.parameters.bsn;
            var burger = result.BetrokkenenOpPeildatum.Find(x => x.BSN.Equals(ingelogdeBurgerBsn));

            if (burger == null)
            {
                burger = result.BetrokkenenNietOpPeildatum.Find(x => x.BSN.Equals(ingelogdeBurgerBsn));
                result.BetrokkenenNietOpPeildatum.Remove(burger);
            }
            else
            {
                result.BetrokkenenOpPeildatum.Remove(burger);
            }

            return burger;
        }

        /// <summary>
        /// Creates one PersoonModel per betrokkene, with BSN, name case, and a euro income or the
        /// LA104 text when the income is absent. Returns an empty list, never null, when the DTO
        /// list is null or empty.
        /// </summary>
        private static List<PersoonModel> MapBetrokkenen(InkomensDto inkomensDto)
        {
            var betrokkenenResult = new List<PersoonModel>();

            if (inkomensDto.betrokkenenOpPeildatum != null && inkomensDto.betrokkenenOpPeildatum.Any())
            {
                foreach (var betrokkene in inkomensDto.betrokkenenOpPeildatum)
                {
                    betrokkenenResult.Add(new PersoonModel
                    {
                        BSN = betrokkene.bsn,
                        VolledigeNaam = StringHelper.ToNameCase(betrokkene.volledigeNaam),
                        Inkomen = betrokkene.inkomen != null
                            ? StringHelper.ToEuroString((double) betrokkene.inkomen)
                            : Resources.Resources.LA104,
                    });
                }
            }

            return betrokkenenResult;
        }

        /// <summary>
        /// Uses the same mapping as MapBetrokkenen, applied to the betrokkenen that are not on the
        /// peildatum.
        /// </summary>
        private static List<PersoonModel> MapBetrokkenenNietOpPeildatum(InkomensDto inkomensDto)
        {
            var betrokkenenResult = new List<PersoonModel>();

            if (inkomensDto.betrokkenenNietOpPeildatum != null && inkomensDto.betrokkenenNietOpPeildatum.Any())
            {
                foreach (var betrokkene in inkomensDto.betrokkenenNietOpPeildatum)
                {
                    betrokkenenResult.Add(new PersoonModel
                    {
                        BSN = betrokkene.bsn,
                        VolledigeNaam = StringHelper.ToNameCase(betrokkene.volledigeNaam),
                        Inkomen = betrokkene.inkomen != null
                            ? StringHelper.ToEuroString((double) betrokkene.inkomen)
                            : Resources.Resources.LA104,
                    });
                }
            }

            return betrokkenenResult;
        }

        /// <summary>
        /// Copies the four yearly amounts unchanged, and returns null rather than an empty object
        /// when the DTO has no jaarbedragen.
        /// </summary>
        private static JaarbedragenToeslagen MapJaarbedragen(InkomensDto inkomensDto)
        {
            if (inkomensDto.jaarbedragen != null)
            {
                return new JaarbedragenToeslagen
                {
                    Huurtoeslag = inkomensDto.jaarbedragen.huurtoeslag,
                    Zorgtoeslag = inkomensDto.jaarbedragen.zorgtoeslag,
                    Kinderopvangtoeslag = inkomensDto.jaarbedragen.kinderopvangtoeslag,
                    KindgebondenBudget = inkomensDto.jaarbedragen.kindgebondenBudget
                };
            }

            return null;
        }
    }
}
