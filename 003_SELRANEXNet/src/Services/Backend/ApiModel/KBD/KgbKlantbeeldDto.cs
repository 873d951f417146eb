/*
 * Kindgebonden budget klantbeeld, whose beschikking adds the children on the peildatum with birth
 * dates.
 */
using System.Collections.Generic;

namespace SELRANEX.Net.Services.Backend.ApiModel.KBD
{
  public class KgbKlantbeeldDto
  {
    public KlantbeeldKgb klantbeeldKindgebondenBudget { get; set; }
  }

  public class KlantbeeldKgb : BaseKlantbeeldDto
  {
    /// <summary>
    /// Hides the base beschikking, as the huurtoeslag model does.
    /// </summary>
    public BeschikkingKgb beschikking { get; set; }
  }

  public class BeschikkingKgb : BaseBeschikkingDto
  {
    public List<KindDto> kinderenOpPeildatum { get; set; }
  }

  public class KindDto : PersoonDto
  {
    public string geboortedatum { get; set; }
  }
}
