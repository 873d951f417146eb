/*
 * Huurtoeslag klantbeeld: the wrapper holds one KlantbeeldHuurtoeslag, whose beschikking and
 * deeljaren are redeclared with huur types adding address, rent costs and co-residents.
 */
using System.Collections.Generic;

namespace SELRANEX.Net.Services.Backend.ApiModel.KBD
{
  public class HuurtoeslagKlantbeeldDto
  {
    public KlantbeeldHuurtoeslag klantbeeldHuurtoeslag { get; set; }
  }

  public class KlantbeeldHuurtoeslag : BaseKlantbeeldDto
  {
    /// <summary>
    /// Hides the base beschikking with the same name, so reading it through a BaseKlantbeeldDto
    /// reference returns the separate base property.
    /// </summary>
    public BeschikkingHuur beschikking { get; set; }
  }

  public class BeschikkingHuur : BaseBeschikkingDto
  {
    public List<DeeljarenHuur> deeljaren { get; set; }
    public List<PersoonDto> medebewonersOpPeildatum { get; set; }
  }

  public class DeeljarenHuur : BaseDeeljarenDto
  {
    public AdresDto adres { get; set; }
    public Huurlasten huurlasten { get; set; }
  }

  public class Huurlasten
  {
    /// <summary>
    /// These amounts can stay null, while rekenhuur defaults to 0 and cannot tell absent from zero.
    /// </summary>
    public decimal? kaleHuur { get; set; }
    public decimal? standplaatshuur { get; set; }
    public decimal rekenhuur { get; set; }
    public ServiceKosten opgegevenServicekosten { get; set; }
    public ServiceKosten toegepasteServicekosten { get; set; }
  }

  public class ServiceKosten
  {
    public decimal? totaal { get; set; }
    public decimal? energie { get; set; }
    public decimal? schoonmaak { get; set; }
    public decimal? huismeester { get; set; }
    public decimal? dienstEnRecreatieruimten { get; set; }
  }

  public class AdresDto
  {
    public string straatEnHuisnrEnToevoeging { get; set; }
    public string postcodeEnWoonplaats { get; set; }
  }
}
