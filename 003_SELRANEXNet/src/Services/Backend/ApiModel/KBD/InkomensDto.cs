/*
 * Income overview: the wrapper holds one InkomensDto with request parameters, an in-progress flag,
 * persons split by peildatum and yearly allowance amounts.
 */
using System.Collections.Generic;

namespace SELRANEX.Net.Services.Backend.ApiModel.KBD
{
  public class InkomensModelDto
  {
    public InkomensDto inkomens { get; set; }
  }

  public class InkomensDto
  {
    public ParametersDto parameters { get; set; }
    public bool heeftMeldingenInBehandeling { get; set; }
    public List<PersoonDto> betrokkenenOpPeildatum { get; set; }
    public List<PersoonDto> betrokkenenNietOpPeildatum { get; set; }
    public JaarbedragenToeslagenDto jaarbedragen { get; set; }
  }

  public class JaarbedragenToeslagenDto
  {
    /// <summary>
    /// Each amount is nullable, so an unset allowance stays null instead of reading as 0.
    /// </summary>
    public int? huurtoeslag { get; set; }
    public int? zorgtoeslag { get; set; }
    public int? kinderopvangtoeslag { get; set; }
    public int? kindgebondenBudget { get; set; }
  }
}
