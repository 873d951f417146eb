/*
 * Shared shapes for the klantbeeld models: a klantbeeld carries request parameters, an in-progress
 * flag and a beschikking, which holds deeljaren periods, a yearly amount and the persons involved.
 */
using System.Collections.Generic;

namespace SELRANEX.Net.Services.Backend.ApiModel.KBD
{
  public class BaseKlantbeeldDto
  {
    public ParametersDto parameters { get; set; }
    public bool heeftMeldingenInBehandeling { get; set; }
    public BaseBeschikkingDto beschikking { get; set; }
  }

  public class BaseBeschikkingDto
  {
    public List<BaseDeeljarenDto> deeljaren { get; set; }
    public int jaarbedrag { get; set; }
    public PersoonDto aanvrager { get; set; }
    public PersoonDto toeslagpartnerOpPeildatum { get; set; }
  }

  public class BaseDeeljarenDto
  {
    /// <summary>
    /// Dates stay strings here; nothing in these classes parses or checks them.
    /// </summary>
    public string datumIngang { get; set; }
    public string datumEinde { get; set; }
    public int maandbedrag { get; set; }
  }

  public class ParametersDto
  {
    public string bsn { get; set; }
    public string peildatum { get; set; }
  }
}
