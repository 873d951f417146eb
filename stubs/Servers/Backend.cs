// Stands in for the app's backends: the datalab (dataset list and, per dataset/scenario, the APIs below) and the
// gateway services of the Tst/Acc/Prd settings: KBD (klantbeeld), KOO (childcare registry), ARB (personal messages),
// PVA (parameters), PIM (changes) and MPO (childcare hours the providers report). Every answer is computed from the
// files under data/ and the changes kept in State: a PIM change is applied to the person's data at once and stays
// pending ("meldingen in behandeling") for its year until it is processed, Verwerkingstijd after it came in.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SELRANEX.Stubs.Servers
{
    public class Persoon
    {
        public string Bsn;
        public string Naam;
        public string Geboortedatum;
        public int? DoelgroepType;
        public DateTime? DoelgroepTot;
        public List<int> DagtaakTypes = new List<int>();
        public DateTime? DagtakenVan;
        public DateTime? DagtakenTot;
        public DateTime? Tot;
    }

    /// <summary>Childcare of one child at one provider for a period, hours per month.</summary>
    public class Opvang
    {
        public string Kind;
        public string IdKoi;
        public string Type;
        public DateTime Van;
        public DateTime? Tot;
        public int Uren;
        public double Uurprijs;

        public bool Op(DateTime dag) => Van <= dag && (Tot == null || Tot >= dag);

        public bool In(DateTime van, DateTime tot) => Van <= tot && (Tot == null || Tot >= van);
    }

    /// <summary>A period of an allowance; rent periods also carry the address and rent.</summary>
    public class Periode
    {
        public DateTime Van;
        public DateTime Tot;
        public int Maandbedrag;
        public JToken Adres;
        public JToken Huurlasten;
    }

    public class Bericht
    {
        public int Id;
        public string Title;
        public DateTime CreationTimestamp;
        public DateTime? ReadTimestamp;
        public string Content;
        public Dictionary<string, string> Parameters = new Dictionary<string, string>();
    }

    public class Mpo
    {
        public bool Pilot;
        /// <summary>Year → the last month the providers reported (12 when absent).</summary>
        public Dictionary<int, int> LaatsteMaand = new Dictionary<int, int>();
        public List<MpoAfwijking> Afwijkingen = new List<MpoAfwijking>();
    }

    /// <summary>Hours a provider reported that differ from the contract in one month.</summary>
    public class MpoAfwijking
    {
        public string Kind;
        public string IdKoi;
        public int Jaar;
        public int Maand;
        public int Uren;
    }

    /// <summary>A change received through PIM.</summary>
    public class Melding
    {
        public string Soort;
        public int Jaar;
        public string Bsn;
        public string Body;
        public DateTime Ontvangen;
    }

    public class Scenario
    {
        public bool Overleden;
        public bool MedebewonerBijHuurtoeslag;
        public Persoon Aanvrager;
        public Persoon Partner;
        /// <summary>Partners of earlier in a year, each up to and including its Tot: their income counts for that year.</summary>
        public List<Persoon> EerderePartners = new List<Persoon>();
        public List<Persoon> Kinderen = new List<Persoon>();
        /// <summary>Year → BSN → income.</summary>
        public Dictionary<int, Dictionary<string, int>> Inkomens = new Dictionary<int, Dictionary<string, int>>();
        public List<Opvang> Opvang = new List<Opvang>();
        public List<Periode> Huurtoeslag = new List<Periode>();
        public List<Periode> Zorgtoeslag = new List<Periode>();
        public List<Periode> KindgebondenBudget = new List<Periode>();
        public Mpo Mpo = new Mpo();
        public List<Bericht> Berichten = new List<Bericht>();
        /// <summary>The childcare as the providers report it (MPO): the data file's, untouched by PIM.</summary>
        [JsonIgnore] public List<Opvang> Contracten;
        [JsonIgnore] public List<Melding> Meldingen = new List<Melding>();

        [JsonIgnore] public IEnumerable<Persoon> Ouders => new[] { Aanvrager, Partner }.Where(p => p != null);
    }

    public class Instelling
    {
        public string IdKoi;
        public string Naam;
        public string Straat;
        public string Plaats;
        public string Land;
        public string Soort;
        public string KinderopvangType;
        public bool Buitenland;
        public string AdresBuitenland1;
        public string AdresBuitenland2;
        public string AdresBuitenland3;
        public string DatumInschrijving;
        public string DatumUitschrijving;
    }

    /// <summary>The childcare allowance rules: hours and hourly rates counted at most, the share paid by joint income.</summary>
    public class KotTabel
    {
        public int MaxUrenPerMaand;
        public Dictionary<int, Dictionary<string, double>> MaxUurprijs = new Dictionary<int, Dictionary<string, double>>();
        public List<Schijf> Percentages = new List<Schijf>();
    }

    public class Schijf
    {
        public int? TotInkomen;
        public int Percentage;
    }

    static class Backend
    {
        /// <summary>How long a change stays pending before the new amounts are final (the app offers to wait 15 s).</summary>
        internal static readonly TimeSpan Verwerkingstijd = TimeSpan.FromSeconds(10);

        static readonly Regex Datalab = new Regex("/SELRANEX/([^/]+)/([^/]+)/api/(KBD|KOO|ARB|PVA|PIM|MPO)(/|$)");

        /// <summary>
        /// The person a call is about: in the datalab layout the dataset/scenario of the path (the X-Toeslagen-Bsn header,
        /// when sent, must be its BSN); otherwise the user of the Bearer token MAC issued.
        /// </summary>
        internal static Scenario Scenario(Call c)
        {
            var datalab = Datalab.Match(c.Path);
            if (datalab.Success)
            {
                var scenario = c.State.Scenario(datalab.Groups[1].Value + "/" + datalab.Groups[2].Value) ?? throw new Refuse(404);
                var bsn = c.Header("X-Toeslagen-Bsn");
                if (!string.IsNullOrEmpty(bsn) && bsn != scenario.Aanvrager.Bsn)
                {
                    throw new Refuse(401);
                }

                return scenario;
            }

            var user = Mac.User(c) ?? throw new Refuse(401);
            return c.State.Users.TryGetValue(user, out var key) ? c.State.Scenario(key) : throw new Refuse(401);
        }

        internal static Reply Datasets(Call c) => Reply.Json(Directory.GetDirectories(c.State.DataFolder).OrderBy(d => d)
            .Select(d => new
            {
                name = Path.GetFileName(d),
                scenarios = Directory.GetFiles(d, "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(s => s).ToList(),
            }));

        // KBD: every read is for a peildatum; a deceased person gets 204 everywhere.
        static (Scenario, DateTime) Klantbeeld(Call c)
        {
            var scenario = Scenario(c);
            var peildatum = Datum(c.Query("peildatum")) ?? throw new Refuse(400);
            if (scenario.Overleden)
            {
                throw new Refuse(204);
            }

            return (scenario, peildatum);
        }

        internal static Reply OntvangenToeslagen(Call c)
        {
            var (s, peil) = Klantbeeld(c);
            return Reply.Json(new
            {
                burgerToeslagenInfo = new
                {
                    parameters = Parameters(s, peil),
                    afgenomenToeslagen = new
                    {
                        heeftHuurtoeslag = s.Huurtoeslag.Any(p => p.Van <= peil && p.Tot >= peil),
                        heeftKinderopvangtoeslag = s.Opvang.Any(o => o.Op(peil)),
                        heeftKindgebondenBudget = s.KindgebondenBudget.Any(p => p.Van <= peil && p.Tot >= peil),
                        heeftZorgtoeslag = s.Zorgtoeslag.Any(p => p.Van <= peil && p.Tot >= peil),
                    },
                    heeftMeldingenInBehandeling = InBehandeling(s, peil.Year),
                    isMedebewonerBijHuurtoeslag = s.MedebewonerBijHuurtoeslag,
                },
            });
        }

        internal static Reply Kot(Call c)
        {
            var (s, peil) = Klantbeeld(c);
            var jaar = peil.Year;
            var deeljaren = KotDeeljaren(c.State.Kot, c.State.Instellingen, s, jaar, peil);
            if (deeljaren.Count == 0)
            {
                return Reply.Code(204);
            }

            var aanvrager = OuderOp(s, s.Aanvrager, peil);
            return Reply.Json(new
            {
                burger = new
                {
                    aanvrager.bsn,
                    aanvrager.volledigeNaam,
                    aanvrager.inkomen,
                    meldingenInBehandeling = InBehandeling(s, jaar),
                    aanvrager.doelgroepType,
                    aanvrager.dagtaakTypes,
                    toeslagpartner = s.Partner == null ? null : OuderOp(s, s.Partner, peil),
                    kinderen = s.Kinderen.Where(k => s.Opvang.Any(o => o.Kind == k.Bsn && o.In(new DateTime(jaar, 1, 1), new DateTime(jaar, 12, 31))))
                        .Select(Kind),
                    beschikking = new { jaarbedrag = deeljaren.Sum(d => d.Jaarbedrag), aanvrager, deeljaren = deeljaren.Select(d => d.Dto) },
                },
            });
        }

        internal static Reply Huurtoeslag(Call c) => Toeslag(c, s => s.Huurtoeslag, (s, peil, d) => new
        {
            klantbeeldHuurtoeslag = new
            {
                parameters = Parameters(s, peil),
                heeftMeldingenInBehandeling = InBehandeling(s, peil.Year),
                beschikking = new
                {
                    jaarbedrag = d.Sum(p => p.Jaarbedrag),
                    aanvrager = PersoonDto(s, s.Aanvrager, peil.Year),
                    toeslagpartnerOpPeildatum = s.Partner == null ? null : PersoonDto(s, s.Partner, peil.Year),
                    medebewonersOpPeildatum = new object[0],
                    deeljaren = d.Select(p => new
                    {
                        p.datumIngang, p.datumEinde, p.maandbedrag, adres = p.Periode.Adres, huurlasten = p.Periode.Huurlasten,
                    }),
                },
            },
        });

        internal static Reply Zorgtoeslag(Call c) => Toeslag(c, s => s.Zorgtoeslag, (s, peil, d) => new
        {
            klantbeeldZorgtoeslag = Base(s, peil, d, null),
        });

        internal static Reply Kgb(Call c) => Toeslag(c, s => s.KindgebondenBudget, (s, peil, d) => new
        {
            klantbeeldKindgebondenBudget = Base(s, peil, d, s.Kinderen.Where(k => Datum(k.Geboortedatum) <= peil)
                .Select(k => new { bsn = k.Bsn, volledigeNaam = k.Naam, inkomen = (int?)null, geboortedatum = k.Geboortedatum })),
        });

        internal static Reply Inkomens(Call c)
        {
            var (s, peil) = Klantbeeld(c);
            var jaar = peil.Year;
            var kot = KotDeeljaren(c.State.Kot, c.State.Instellingen, s, jaar, peil);
            return Reply.Json(new
            {
                inkomens = new
                {
                    parameters = Parameters(s, peil),
                    heeftMeldingenInBehandeling = InBehandeling(s, jaar),
                    betrokkenenOpPeildatum = s.Ouders.Select(p => PersoonDto(s, p, jaar)),
                    betrokkenenNietOpPeildatum = s.EerderePartners.Where(p => p.Tot?.Year == jaar && p.Tot < peil).Select(p => PersoonDto(s, p, jaar)),
                    jaarbedragen = new
                    {
                        huurtoeslag = Jaarbedrag(s.Huurtoeslag, jaar),
                        zorgtoeslag = Jaarbedrag(s.Zorgtoeslag, jaar),
                        kinderopvangtoeslag = kot.Count == 0 ? (int?)null : kot.Sum(d => d.Jaarbedrag),
                        kindgebondenBudget = Jaarbedrag(s.KindgebondenBudget, jaar),
                    },
                },
            });
        }

        // KOO: a provider by its LRK number (or, abroad, its registration number); unknown → 404.
        internal static Reply Instelling(Call c)
        {
            var buitenland = bool.TryParse(c.Query("buitenland"), out var b) && b;
            var instelling = c.State.Instellingen.FirstOrDefault(i => i.IdKoi == c.Match.Groups[1].Value && i.Buitenland == buitenland);
            return instelling == null ? Reply.Code(404) : Reply.Camel(instelling);
        }

        // ARB: the person's messages, newest first; read state is kept.
        internal static Reply Berichten(Call c) => Reply.Camel(Scenario(c).Berichten.OrderByDescending(b => b.CreationTimestamp));

        internal static Reply Bericht(Call c) => Reply.Camel(FindBericht(c));

        internal static Reply MarkBericht(Call c)
        {
            var bericht = FindBericht(c);
            bericht.ReadTimestamp = c.Match.Groups[2].Value.Equals("read", StringComparison.OrdinalIgnoreCase)
                ? bericht.ReadTimestamp ?? DateTime.UtcNow
                : (DateTime?)null;
            return Reply.Camel(bericht);
        }

        static Bericht FindBericht(Call c) =>
            Scenario(c).Berichten.FirstOrDefault(b => b.Id == int.Parse(c.Match.Groups[1].Value)) ?? throw new Refuse(404);

        // PVA: the parameters of data/parameters.json.
        internal static Reply Parameters(Call c) => Reply.Json(c.State.Parameters);

        // PIM: each change is applied and kept as a pending melding of its year; 201 without a body.
        internal static Reply SetInkomen(Call c)
        {
            var (s, body) = (Scenario(c), c.Json());
            var persoon = Ouder(s, (string)body["bsn"]);
            var jaar = (int)body["jaar"];
            if (!s.Inkomens.TryGetValue(jaar, out var inkomens))
            {
                s.Inkomens[jaar] = inkomens = new Dictionary<string, int>();
            }

            inkomens[persoon.Bsn] = (int)body["inkomen"];
            return Gemeld(c, s, "inkomen", jaar, persoon.Bsn);
        }

        internal static Reply SetOpvang(Call c)
        {
            var (s, body) = (Scenario(c), c.Json());
            var kind = s.Kinderen.FirstOrDefault(k => k.Bsn == (string)body["bsn"]) ?? throw new Refuse(400);
            var van = Datum((string)body["datumIngang"]) ?? throw new Refuse(400);
            var tot = Datum((string)body["datumEinde"]);
            var idKoi = (string)body["idKoi"];
            var uren = (int?)body["aantalUrenOpvang"] ?? 0;
            var vorige = s.Opvang.LastOrDefault(o => o.Kind == kind.Bsn && o.IdKoi == idKoi);

            // The period [van, tot] is taken out of the child's care at this provider (at every provider when none is
            // named); hours above zero then fill it with the new care.
            foreach (var opvang in s.Opvang.Where(o => o.Kind == kind.Bsn && (idKoi == null || o.IdKoi == idKoi) && o.In(van, tot ?? DateTime.MaxValue)).ToList())
            {
                s.Opvang.Remove(opvang);
                if (opvang.Van < van)
                {
                    s.Opvang.Add(Kopie(opvang, opvang.Van, van.AddDays(-1)));
                }

                if (tot != null && (opvang.Tot == null || opvang.Tot > tot))
                {
                    s.Opvang.Add(Kopie(opvang, tot.Value.AddDays(1), opvang.Tot));
                }
            }

            if (uren > 0)
            {
                var instelling = c.State.Instellingen.FirstOrDefault(i => i.IdKoi == idKoi) ?? throw new Refuse(400);
                var school = (bool?)body["gaatNaarSchool"];
                s.Opvang.Add(new Opvang
                {
                    Kind = kind.Bsn,
                    IdKoi = idKoi,
                    // A childcare centre keeps the register's type; the school answer decides only for a host parent.
                    Type = instelling.Soort == "Kindercentrum" ? instelling.KinderopvangType ?? vorige?.Type
                        : school == null ? vorige?.Type ?? instelling.KinderopvangType : school.Value ? "BuitenschoolseOpvang" : "Dagopvang",
                    Van = van,
                    Tot = tot,
                    Uren = uren,
                    Uurprijs = (double?)body["uurprijs"] ?? 0,
                });
            }

            return Gemeld(c, s, "opvang", van.Year, kind.Bsn);
        }

        internal static Reply StopDoelgroep(Call c)
        {
            var (s, body) = (Scenario(c), c.Json());
            var persoon = Ouder(s, (string)body["bsn"]);
            persoon.DoelgroepTot = Datum((string)body["datumEindeDoelgroep"]) ?? throw new Refuse(400);
            return Gemeld(c, s, "doelgroep stoppen", persoon.DoelgroepTot.Value.Year, persoon.Bsn);
        }

        internal static Reply StartDagtaken(Call c)
        {
            var (s, body) = (Scenario(c), c.Json());
            var persoon = Ouder(s, (string)body["bsn"]);
            persoon.DagtakenVan = Datum((string)body["datumIngangDagtaken"]) ?? throw new Refuse(400);
            persoon.DagtakenTot = null;
            persoon.DagtaakTypes = (body["dagtaakTypes"] as JArray ?? throw new Refuse(400)).Select(t => int.Parse((string)t)).ToList();
            return Gemeld(c, s, "dagtaken starten", persoon.DagtakenVan.Value.Year, persoon.Bsn);
        }

        internal static Reply StopDagtaken(Call c)
        {
            var (s, body) = (Scenario(c), c.Json());
            var persoon = Ouder(s, (string)body["bsn"]);
            persoon.DagtakenTot = Datum((string)body["datumIngangEindeDagtaken"]) ?? throw new Refuse(400);
            return Gemeld(c, s, "dagtaken stoppen", persoon.DagtakenTot.Value.Year, persoon.Bsn);
        }

        static Persoon Ouder(Scenario s, string bsn) => s.Ouders.Concat(s.EerderePartners).FirstOrDefault(p => p.Bsn == bsn) ?? throw new Refuse(400);

        static Reply Gemeld(Call c, Scenario s, string soort, int jaar, string bsn)
        {
            s.Meldingen.Add(new Melding { Soort = soort, Jaar = jaar, Bsn = bsn, Body = c.Body, Ontvangen = DateTime.UtcNow });
            return Reply.Code(201);
        }

        // MPO: pilot participation, and per year the hours the providers reported per child, provider and month.
        internal static Reply PilotDeelnemer(Call c) => Reply.Json(Scenario(c).Mpo.Pilot);

        internal static Reply AfgenomenUren(Call c)
        {
            var s = Scenario(c);
            var jaar = int.Parse(c.Match.Groups[1].Value);
            var laatste = s.Mpo.LaatsteMaand.TryGetValue(jaar, out var maand) ? maand : 12;
            var kinderen = s.Contracten.Where(o => o.In(new DateTime(jaar, 1, 1), new DateTime(jaar, 12, 31))).GroupBy(o => o.Kind)
                .Select(kind => new
                {
                    bsn = kind.Key,
                    instellingen = kind.GroupBy(o => o.IdKoi).Select(koi => new
                    {
                        idKoi = koi.Key,
                        jaaroverzicht = Enumerable.Range(1, laatste)
                            .Select(m => (m, o: koi.LastOrDefault(o => o.In(new DateTime(jaar, m, 1), new DateTime(jaar, m, DateTime.DaysInMonth(jaar, m))))))
                            .Where(x => x.o != null)
                            .Select(x => new
                            {
                                maandnummer = x.m,
                                afgenomenOpvanguren = s.Mpo.Afwijkingen.FirstOrDefault(a => a.Kind == kind.Key && a.IdKoi == koi.Key && a.Jaar == jaar && a.Maand == x.m)?.Uren ?? x.o.Uren,
                                gemiddeldUurtarief = x.o.Uurprijs,
                                kinderopvangType = x.o.Type == "Dagopvang" ? "DO" : x.o.Type == "BuitenschoolseOpvang" ? "BSO" : "Onbekend",
                                ingangsdatumContract = Iso(x.o.Van),
                                einddatumContract = x.o.Tot == null ? null : Iso(x.o.Tot.Value),
                            }),
                    }),
                }).ToList();
            return !s.Mpo.Pilot || kinderen.Count == 0 ? Reply.Code(404) : Reply.Json(new { laatstOntvangenMaandnummer = laatste, kinderen });
        }

        // The childcare allowance of a year, cut into parts wherever care starts or ends. The monthly amount counts each
        // child's hours and average hourly rate up to the maxima, times the share the joint income gives.
        static List<(int Jaarbedrag, object Dto)> KotDeeljaren(KotTabel tabel, List<Instelling> register, Scenario s, int jaar, DateTime peil)
        {
            var begin = new DateTime(jaar, 1, 1);
            var einde = new DateTime(jaar + 1, 1, 1);
            var grenzen = new SortedSet<DateTime> { begin, einde };
            foreach (var o in s.Opvang)
            {
                grenzen.Add(o.Van);
                grenzen.Add(o.Tot?.AddDays(1) ?? einde);
            }

            var inkomen = s.Ouders.Sum(p => Inkomen(s, p.Bsn, jaar) ?? 0);
            var percentage = tabel.Percentages.First(p => p.TotInkomen == null || inkomen <= p.TotInkomen).Percentage;
            var maxima = tabel.MaxUurprijs.TryGetValue(jaar, out var m) ? m : tabel.MaxUurprijs[tabel.MaxUurprijs.Keys.Max()];
            var partner = s.Partner == null ? null : OuderOp(s, s.Partner, peil);
            var grens = grenzen.Where(d => d >= begin && d <= einde).ToList();
            var deeljaren = new List<(int, object)>();
            for (var i = 0; i + 1 < grens.Count; i++)
            {
                var (van, tot) = (grens[i], grens[i + 1].AddDays(-1));
                var actief = s.Opvang.Where(o => o.Op(van)).ToList();
                if (actief.Count == 0)
                {
                    continue;
                }

                var maandbedrag = 0.0;
                var lasten = actief.GroupBy(o => o.Kind).Select(kind =>
                {
                    var instellingen = kind.Select(o => (o, i: register.FirstOrDefault(r => r.IdKoi == o.IdKoi) ?? new Instelling { IdKoi = o.IdKoi, Naam = o.IdKoi, Soort = "Kindercentrum" })).ToList();
                    var perVorm = instellingen.GroupBy(x => (x.i.Soort, x.o.Type)).Select(vorm =>
                    {
                        var uren = vorm.Sum(x => x.o.Uren);
                        var uurprijs = uren == 0 ? 0 : Math.Round(vorm.Sum(x => x.o.Uren * x.o.Uurprijs) / uren, 2);
                        var max = maxima.TryGetValue(vorm.Key.Soort == "Gastouderopvang" ? "Gastouderopvang" : vorm.Key.Type, out var x) ? x : maxima.Values.Max();
                        maandbedrag += Math.Min(uren, tabel.MaxUrenPerMaand) * Math.Min(uurprijs, max) * percentage / 100;
                        return new
                        {
                            gemiddeldeUurprijs = Math.Min(uurprijs, max),
                            gemiddeldeUurprijsNietAfgetopt = uurprijs,
                            indicatieGemiddeldeUurprijsAfgetopt = uurprijs > max,
                            indicatieTotaalurenOpvangAfgetopt = uren > tabel.MaxUrenPerMaand,
                            instellingsoort = vorm.Key.Soort,
                            opvangVorm = vorm.Key.Type,
                            totaalUrenOpvangPerVormEnSoort = Math.Min(uren, tabel.MaxUrenPerMaand),
                            totaalUrenOpvangPerVormEnSoortNietAfgetopt = uren,
                        };
                    }).ToList();
                    return new
                    {
                        kind = Kind(s.Kinderen.FirstOrDefault(k => k.Bsn == kind.Key) ?? new Persoon { Bsn = kind.Key, Naam = kind.Key }),
                        instellingen = instellingen.Select(x => new
                        {
                            idKoi = x.o.IdKoi, naam = x.i.Naam, straat = x.i.Straat, plaats = x.i.Plaats, land = x.i.Land,
                            aantalUrenOpvang = x.o.Uren, uurprijs = x.o.Uurprijs, soort = x.i.Soort, kinderopvangType = x.o.Type,
                            buitenland = x.i.Buitenland, adresBuitenland1 = x.i.AdresBuitenland1, adresBuitenland2 = x.i.AdresBuitenland2,
                            adresBuitenland3 = x.i.AdresBuitenland3,
                        }),
                        lastPerOpvangvormEnSoort = perVorm,
                    };
                }).ToList();
                var bedrag = (int)Math.Round(maandbedrag);
                deeljaren.Add((Bedrag(van, tot, bedrag), new
                {
                    datumIngang = Iso(van), datumEinde = Iso(tot), maandbedrag = bedrag, toeslagpartner = partner, lasten,
                }));
            }

            return deeljaren;
        }

        // Zorgtoeslag, huurtoeslag and kindgebonden budget: the periods of the peildatum's year; none → 204.
        static Reply Toeslag(Call c, Func<Scenario, List<Periode>> perioden, Func<Scenario, DateTime, List<Deel>, object> dto)
        {
            var (s, peil) = Klantbeeld(c);
            var delen = Delen(perioden(s), peil.Year);
            return delen.Count == 0 ? Reply.Code(204) : Reply.Json(dto(s, peil, delen));
        }

        static object Base(Scenario s, DateTime peil, List<Deel> delen, object kinderenOpPeildatum) => new
        {
            parameters = Parameters(s, peil),
            heeftMeldingenInBehandeling = InBehandeling(s, peil.Year),
            beschikking = new
            {
                jaarbedrag = delen.Sum(p => p.Jaarbedrag),
                aanvrager = PersoonDto(s, s.Aanvrager, peil.Year),
                toeslagpartnerOpPeildatum = s.Partner == null ? null : PersoonDto(s, s.Partner, peil.Year),
                deeljaren = delen.Select(p => new { p.datumIngang, p.datumEinde, p.maandbedrag }),
                kinderenOpPeildatum,
            },
        };

        sealed class Deel
        {
            public string datumIngang;
            public string datumEinde;
            public int maandbedrag;
            public int Jaarbedrag;
            public Periode Periode;
        }

        static List<Deel> Delen(List<Periode> perioden, int jaar) => perioden.Where(p => p.Van.Year <= jaar && p.Tot.Year >= jaar)
            .Select(p =>
            {
                var van = p.Van.Year < jaar ? new DateTime(jaar, 1, 1) : p.Van;
                var tot = p.Tot.Year > jaar ? new DateTime(jaar, 12, 31) : p.Tot;
                return new Deel { datumIngang = Iso(van), datumEinde = Iso(tot), maandbedrag = p.Maandbedrag, Jaarbedrag = Bedrag(van, tot, p.Maandbedrag), Periode = p };
            }).ToList();

        static int? Jaarbedrag(List<Periode> perioden, int jaar)
        {
            var delen = Delen(perioden, jaar);
            return delen.Count == 0 ? (int?)null : delen.Sum(d => d.Jaarbedrag);
        }

        /// <summary>The amount of the days van..tot at a monthly amount, each day weighing 1/days of its month.</summary>
        static int Bedrag(DateTime van, DateTime tot, int maandbedrag)
        {
            var bedrag = 0.0;
            for (var dag = van; dag <= tot; dag = dag.AddDays(1))
            {
                bedrag += (double)maandbedrag / DateTime.DaysInMonth(dag.Year, dag.Month);
            }

            return (int)Math.Round(bedrag);
        }

        static bool InBehandeling(Scenario s, int jaar) => s.Meldingen.Any(m => m.Jaar == jaar && DateTime.UtcNow - m.Ontvangen < Verwerkingstijd);

        static object Parameters(Scenario s, DateTime peil) => new { bsn = s.Aanvrager.Bsn, peildatum = Iso(peil) };

        static int? Inkomen(Scenario s, string bsn, int jaar) =>
            s.Inkomens.TryGetValue(jaar, out var inkomens) && inkomens.TryGetValue(bsn, out var inkomen) ? inkomen : (int?)null;

        static object PersoonDto(Scenario s, Persoon p, int jaar) => new { bsn = p.Bsn, volledigeNaam = p.Naam, inkomen = Inkomen(s, p.Bsn, jaar) };

        static object Kind(Persoon k) => new { bsn = k.Bsn, volledigeNaam = k.Naam, geboortedatum = k.Geboortedatum };

        /// <summary>A parent with target group and day tasks as they stand on the peildatum.</summary>
        static Doelgroeper OuderOp(Scenario s, Persoon p, DateTime peil) => new Doelgroeper
        {
            bsn = p.Bsn,
            volledigeNaam = p.Naam,
            inkomen = Inkomen(s, p.Bsn, peil.Year),
            doelgroepType = p.DoelgroepTot == null || peil <= p.DoelgroepTot ? p.DoelgroepType : null,
            dagtaakTypes = (p.DagtakenVan == null || p.DagtakenVan <= peil) && (p.DagtakenTot == null || peil < p.DagtakenTot) ? p.DagtaakTypes : new List<int>(),
        };

        sealed class Doelgroeper
        {
            public string bsn;
            public string volledigeNaam;
            public int? inkomen;
            public int? doelgroepType;
            public List<int> dagtaakTypes;
        }

        static Opvang Kopie(Opvang o, DateTime van, DateTime? tot) => new Opvang
        {
            Kind = o.Kind, IdKoi = o.IdKoi, Type = o.Type, Van = van, Tot = tot, Uren = o.Uren, Uurprijs = o.Uurprijs,
        };

        /// <summary>The app sends dates as yyyy-MM-dd, dd-MM-yyyy or d-M-yyyy.</summary>
        internal static DateTime? Datum(string text) =>
            DateTime.TryParseExact(text, new[] { "yyyy-MM-dd", "dd-MM-yyyy", "d-M-yyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out var d)
                ? d : (DateTime?)null;

        static string Iso(DateTime d) => d.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
    }
}
