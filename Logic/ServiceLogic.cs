/*
 * Fetches company entries from a register web API, parses their JSON text into Podmiot objects
 * with regular expressions and string splits, and saves them to or reads them back from MySQL
 * tables of companies, activities and social data. The API path lists ids page by page and fetches
 * one detail document per id. It then joins the bodies with commas, cuts the result back into one
 * chunk per company and parses each chunk. The saving overload writes each company once, keyed by
 * NIP, with address and seat packed into labelled comma-separated strings. The database readers
 * load those rows plus per-company activity and social rows and split the strings back into the
 * same objects. Writer and readers share these text formats, so a change to a label or a part
 * count on one side must be made on the other too.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using Contracts;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using System.Data;
using MySql.Data.MySqlClient;

namespace Logic
{
    /// <summary>
    /// Holds no instance state: every method works only on its arguments, the static base address
    /// and the database through the Baza calls.
    /// </summary>
    public class ServiceLogic
    {
        /// <summary>
        /// Base address of the KRS register API that every request URL is built from.
        /// </summary>
        public static string adresApiKrs = "https://api-v3.mojepanstwo.pl";

        /// <summary>
        /// Returns a one-element list holding the fixed sample from GetSimpleObject, touching
        /// neither the network nor the database; with no await inside, the task is already complete
        /// when returned.
        /// </summary>
        public async Task<List<Podmiot>> GetDataFromKRSObject()
        {
            return new List<Podmiot>
            {
                GetSimpleObject()
            };
        }

        /// <summary>
        /// Reads listing pages pageFrom through pageFrom + pages - 1, fetches one detail document
        /// per listed id and parses them, writing nothing to the database. For example pageFrom "3"
        /// and pages "2" run i over 2 and 3 and request pages 3 and 4, each with companyForPage
        /// entries.
        /// </summary>
        public async Task<List<Podmiot>> GetDataFromKRS(string pageFrom, string pages, string companyForPage)
        {
            List<string> res = new List<string>();
            List<string> krsList = new List<string>();

            int strony = 1;
            // int.TryParse sets its output to 0 when parsing fails, so the default of 1 above does
            // not survive: an unreadable pages value means no listing request and an empty result.
            int.TryParse(pages, out strony);

            int stronyOd = 1;
            // Likewise an unreadable pageFrom becomes 0, so the loop starts at i = -1 and the
            // first request asks for page 0.
            int.TryParse(pageFrom, out stronyOd);

            for (int i = stronyOd - 1; i < stronyOd - 1 + strony; i++)
            {
                try
                {
                    // A new client for each request, disposed when this loop pass leaves the try
                    // block.
                    using var httpClient = new HttpClient();
                    // A process-wide static setting, assigned again before every request; it lists
                    // the TLS versions allowed for the connection.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                    // companyForPage goes into the query string as given, without parsing; i + 1
                    // turns the zero-based loop index into a one-based page number.
                    string adres = adresApiKrs + "/dane/krs_podmioty.json?page=" + (i + 1) + "&limit=" + companyForPage;
                    // GetStringAsync below is given the same absolute URL, and an absolute request
                    // URI takes precedence over BaseAddress, so this does not change which
                    // resource is requested.
                    httpClient.BaseAddress = new Uri(adres);


                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
                    // GetStringAsync throws for a status outside the success range, so an error
                    // page counts as a failure as well.
                    var odpowiedz = await httpClient.GetStringAsync(adres);
                    // Only quoted all-digit id values are taken, in page order and with repeats
                    // kept; see GetIds.
                    krsList.AddRange(GetIds(odpowiedz));

                }
                catch (Exception ex)
                {
                    // Any failure while listing pages stops the whole call. A failed
                    // per-company request below only leaves its company out of the results.
                    throw ex;
                }
            }

            List<string> adresy = new List<string>();
            foreach (var id in krsList)
            {
                // Every id gets the same list of layers; ParsePodmiot later reads only the
                // krs_podmioty fields, the first id and the dzialalnosci array from the answer.
                adresy.Add(adresApiKrs + "/dane/krs_podmioty/" + id + ".json?layers[]=dzialalnosci&layers[]=emisje_akcji&layers[]=firmy&layers[]=graph&layers[]=jedynyAkcjonariusz&layers[]=komitetZalozycielski&layers[]=nadzor&layers[]=oddzialy&layers[]=prokurenci&layers[]=reprezentacja&layers[]=wspolnicy");
            }

            foreach (var adres in adresy)
            {
                try
                {
                    using var httpClient = new HttpClient();
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                    httpClient.BaseAddress = new Uri(adres);


                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
                    var odpowiedz = await httpClient.GetStringAsync(adres);
                    // Bodies are kept in request order, and that order carries through to the
                    // order of the returned companies.
                    res.Add(odpowiedz);

                }
                catch (Exception)
                {
                    // The error text is not company data, so it stays out of the parse.
                }
            }

            // The bodies of the detail requests that succeeded are joined with commas into one
            // string before parsing, so one failed request does not stop the run. Escaped Polish
            // letters are turned back into characters first, because the field regexes read raw
            // JSON text.
            string input = RemoveUnicode(string.Join(",", res.ToArray()));

            // With the comma separator each chunk covers one company's detail document; see
            // GetListStringFromJson for the exact chunk bounds.
            List<string> companiesStringList = GetListStringFromJson(input);
            List<Podmiot> ret = new List<Podmiot>();
            foreach (var com in companiesStringList)
            {
                // Each chunk is parsed on its own, so a field missing from one company leaves that
                // property null for that company alone.
                ret.Add(ParsePodmiot(com));
            }

            return ret;
        }

        /// <summary>
        /// Row holder whose fields mirror krs_podmioty columns by name, plus the company's activity
        /// and social rows; TranslatePodmiotyZBazy turns it into a Podmiot.
        /// </summary>
        public class PodmiotyTemp
        {
            public string kp_nip;
            public string kp_miejscowosc;
            public string kp_regon;
            public string kp_forma_prawna_typ_id;
            public string kp_siedziba;
            public string kp_kapital_zakladowy;
            public string kp_nazwa;
            public string kp_www;
            public string kp_forma_prawna_str;
            public string kp_firma;
            public string kp_nazwa_skrocona;
            public string kp_krs;
            public string kp_adres_email;
            public string kp_forma_prawna_id;
            public string kp_data_rejestracji;
            public string kp_adres;

            /// <summary>
            /// Rows of krs_dzialalnosci whose kd_kp_nip equals this company's kp_nip.
            /// </summary>
            public List<DzialalnosciTemp> dzialalnosci;

            /// <summary>
            /// Rows of krs_social whose ks_kp_nip equals this company's kp_nip.
            /// </summary>
            public List<SocjalTemp> Socjal;
        }

        /// <summary>
        /// Mirror of a krs_social row. The readers fill both ks_facebook_www and ks_www_facebook
        /// from the ks_www_facebook column, and InsertPodmiotToDatabase writes ks_facebook_www into
        /// that column, so the value comes back unchanged after a save and reload.
        /// </summary>
        public class SocjalTemp
        {
            public string ks_kp_nip;
            public string ks_www_facebook;
            public string ks_www_twitter;
            public string ks_google_www;
            public string ks_google_reviews;
            public string ks_google_rating;
            public string ks_google_facebook;
            public string ks_google_twitter;
            public string ks_facebook_www;
            public string ks_twitter_www;
            public string reactions;
            public string comments;
            public string shares;
            public string likes;
            public string loves;
            public string wows;
            public string hahas;
            public string sads;
            public string angrys;
            public string comments_rate;
            public string reaction;
        }

        /// <summary>
        /// Mirror of a krs_dzialalnosci row; kd_pkd holds group and class joined by a dot, such as
        /// 81.21.
        /// </summary>
        public class DzialalnosciTemp
        {
            public string kd_str;
            public string kd_pkd;
            public string kd_przewazajaca;
            public string kd_lp;
            public string kd_kp_nip;
        }

        /// <summary>
        /// Escapes a value with MySqlHelper.EscapeString for use inside single-quoted SQL literals.
        /// Null stays null, and string concatenation and interpolation turn null into nothing, so a
        /// null field ends up as the empty literal ''.
        /// </summary>
        private static string Escape(string value)
        {
            return value == null ? null : MySqlHelper.EscapeString(value);
        }

        /// <summary>
        /// Builds one SELECT on krs_podmioty from optional place and activity filters plus paging,
        /// then loads each returned company's activity and social rows and converts everything to
        /// Podmiot objects.
        /// </summary>
        public async Task<List<Podmiot>> GetDataFromDataBaseWithArguments(string rekordOd,string liczba_rekordow,string miasto, string wojewodztwo, string group)
        {
            // where 1=1 lets each later filter begin with and, whichever filters turn out to be
            // present.
            string query = "select * from krs_podmioty where 1=1 ";
            string queryCity = "";
            // A blank value or -1 means no filter. The city filter takes priority: when both city
            // and voivodeship are given, wojewodztwo is ignored.
            if (!string.IsNullOrWhiteSpace(miasto) && miasto != "-1")
            {
                // Matches the labelled text InsertPodmiotToDatabase writes, "miejsc. " followed by
                // the city, in either kp_adres or kp_siedziba; the trailing % makes it a prefix
                // match, so a name that begins another name also finds the longer one.
                queryCity = $" and ( kp_adres like '%miejsc. {Escape(miasto)}%' or kp_siedziba like '%miejsc. {Escape(miasto)}%') ";
            }
            else if (!string.IsNullOrWhiteSpace(wojewodztwo) && wojewodztwo != "-1")
            {
                // Only the stored seat string carries a woj. label, so the voivodeship filter
                // looks at kp_siedziba alone.
                queryCity = $" and kp_siedziba like '%woj. {Escape(wojewodztwo)}%' ";
            }
            query += queryCity;

            // group is a dash-separated list of activity codes joined here by or. Example:
            // "81.21-43" gives kd_pkd = '81.21' or kd_pkd like '43.%', keeping companies with
            // class 81.21 or with any class of group 43.
            if(!string.IsNullOrWhiteSpace(group) && group != "-1")
            {
                query += " and kp_nip in (select kd_kp_nip from krs_dzialalnosci where ";
                int licznik = 0;
                foreach(var g in group.Split('-').ToList())
                {
                    // licznik counts entries already seen, so every entry after the first is
                    // preceded by or.
                    if (licznik != 0)
                        query += " or ";
                    licznik++;

                    var szukaj = g.Split('.').ToList();
                    string grupa = "";
                    string klasa = "";
                    // Each entry is expected to have one or two dot-separated parts: two parts
                    // match one exact code, one part matches every class of that group through the
                    // like prefix.
                    if (szukaj.Count == 2)
                    {
                        grupa = szukaj[0];
                        klasa = szukaj[1];
                        query += $" kd_pkd = '{Escape(grupa)}.{Escape(klasa)}' ";
                    }else if(szukaj.Count == 1)
                    {
                        grupa = szukaj[0];
                        query += $" kd_pkd like '{Escape(grupa)}.%' ";
                    }
                }
                query += " )";
            }
            int od = 0;
            // Unreadable paging values become 0, so an unreadable count produces limit X, 0 and
            // returns no rows.
            int.TryParse(rekordOd, out od);
            int liczba = 0;
            int.TryParse(liczba_rekordow, out liczba);
            // MySQL's limit offset, count form: rekordOd "20" and liczba_rekordow "10" return at
            // most the 21st through 30th matching rows.
            query += $" limit {od}, {liczba}";




            #region Select from data base
            // Each returned company then costs two more queries, one for its activities and one
            // for its social data, both keyed by kp_nip.
            DataTable podmioty = Baza.Select(query);
            List<PodmiotyTemp> podmiotyZBazy = new List<PodmiotyTemp>();
            for (int i = 0; i < podmioty.Rows.Count; i++)
            {
 
                // ToString turns a database NULL into an empty string, so every field here is a
                // string and the later splits never see null.
                PodmiotyTemp podmiot = new PodmiotyTemp()
                {
                    kp_adres = podmioty.Rows[i]["kp_adres"].ToString(),
                    kp_miejscowosc = podmioty.Rows[i]["kp_miejscowosc"].ToString(),
                    kp_regon = podmioty.Rows[i]["kp_regon"].ToString(),
                    kp_forma_prawna_typ_id = podmioty.Rows[i]["kp_forma_prawna_typ_id"].ToString(),
                    kp_siedziba = podmioty.Rows[i]["kp_siedziba"].ToString(),
                    kp_kapital_zakladowy = podmioty.Rows[i]["kp_kapital_zakladowy"].ToString(),
                    kp_nazwa = podmioty.Rows[i]["kp_nazwa"].ToString(),
                    kp_www = podmioty.Rows[i]["kp_www"].ToString(),
                    kp_forma_prawna_str = podmioty.Rows[i]["kp_forma_prawna_str"].ToString(),
                    kp_firma = podmioty.Rows[i]["kp_firma"].ToString(),
                    kp_krs = podmioty.Rows[i]["kp_krs"].ToString(),
                    kp_nazwa_skrocona = podmioty.Rows[i]["kp_nazwa_skrocona"].ToString(),
                    kp_adres_email = podmioty.Rows[i]["kp_adres_email"].ToString(),
                    kp_forma_prawna_id = podmioty.Rows[i]["kp_forma_prawna_id"].ToString(),
                    kp_data_rejestracji = podmioty.Rows[i]["kp_data_rejestracji"].ToString(),
                    kp_nip = podmioty.Rows[i]["kp_nip"].ToString()
                };

                // Only kd_kp_nip, kd_pkd and kd_przewazajaca are copied, so kd_str and kd_lp stay
                // null in the result.
                DataTable dzialalnosci = Baza.Select($"SELECT * FROM firmy.krs_dzialalnosci where kd_kp_nip = '{Escape(podmiot.kp_nip)}'");
                podmiot.dzialalnosci = new List<DzialalnosciTemp>();
                for (int j = 0; j < dzialalnosci.Rows.Count; j++)
                {
                    DzialalnosciTemp dzialalnosc = new DzialalnosciTemp();
                    dzialalnosc.kd_kp_nip = dzialalnosci.Rows[j]["kd_kp_nip"].ToString();
                    dzialalnosc.kd_pkd = dzialalnosci.Rows[j]["kd_pkd"].ToString();
                    dzialalnosc.kd_przewazajaca = dzialalnosci.Rows[j]["kd_przewazajaca"].ToString();
                    podmiot.dzialalnosci.Add(dzialalnosc);
                }

                // The column list names ks_www_facebook but no ks_facebook_www, which is why both
                // fields below are read from ks_www_facebook.
                DataTable sociale = Baza.Select($"SELECT ks_kp_nip, ks_www_facebook, ks_www_twitter, ks_google_www, ks_google_reviews, ks_google_rating, ks_google_facebook, ks_google_twitter, ks_twitter_www, reactions, comments, shares, likes, loves, wows, hahas, sads, angrys, comments_rate FROM firmy.krs_social  where ks_kp_nip =  '{Escape(podmiot.kp_nip)}'");
                podmiot.Socjal = new List<SocjalTemp>();
                for (int j = 0; j < sociale.Rows.Count; j++)
                {
                    SocjalTemp s1 = new SocjalTemp();
                    s1.ks_facebook_www = sociale.Rows[j]["ks_www_facebook"].ToString();
                    s1.ks_google_facebook = sociale.Rows[j]["ks_google_facebook"].ToString();
                    s1.ks_google_rating = sociale.Rows[j]["ks_google_rating"].ToString();
                    s1.ks_google_reviews = sociale.Rows[j]["ks_google_reviews"].ToString();
                    s1.ks_google_twitter = sociale.Rows[j]["ks_google_twitter"].ToString();
                    s1.ks_google_www = sociale.Rows[j]["ks_google_www"].ToString();
                    s1.ks_kp_nip = sociale.Rows[j]["ks_kp_nip"].ToString();
                    s1.ks_twitter_www = sociale.Rows[j]["ks_twitter_www"].ToString();
                    s1.ks_www_facebook = sociale.Rows[j]["ks_www_facebook"].ToString();
                    s1.ks_www_twitter = sociale.Rows[j]["ks_www_twitter"].ToString();
                    s1.comments = sociale.Rows[j]["comments"].ToString();
                    s1.shares = sociale.Rows[j]["shares"].ToString();
                    s1.likes = sociale.Rows[j]["likes"].ToString();
                    s1.loves = sociale.Rows[j]["loves"].ToString();
                    s1.wows = sociale.Rows[j]["wows"].ToString();
                    s1.hahas = sociale.Rows[j]["hahas"].ToString();
                    s1.sads = sociale.Rows[j]["sads"].ToString();
                    s1.angrys = sociale.Rows[j]["angrys"].ToString();
                    s1.comments_rate = sociale.Rows[j]["comments_rate"].ToString();
                    s1.reactions = sociale.Rows[j]["reactions"].ToString();

                    podmiot.Socjal.Add(s1);
                }
                podmiotyZBazy.Add(podmiot);
            }
            #endregion
            // Splits the stored flat strings back into structured addresses, seats and activity
            // codes.
            List<Podmiot> podmiotyWlasciwe = TranslatePodmiotyZBazy(podmiotyZBazy);

            return podmiotyWlasciwe;
        }

        /// <summary>
        /// Filters companies already in memory by the same rules as the SQL in
        /// GetDataFromDataBaseWithArguments: a place step, then an activity step, each skipped when
        /// its value is blank or -1. Every company in ret needs non-null Adres, Siedziba and
        /// Dzialalnosci, which ParsePodmiot and TranslatePodmiotyZBazy always set.
        /// </summary>
        private List<Podmiot> FilterReturn(List<Podmiot> ret, string city, string region, string group)
        {
            #region Filtering
            List<Podmiot> city_filtered = new List<Podmiot>();
            if (!string.IsNullOrWhiteSpace(city) && city != "-1")
            {
                foreach (var p in ret)
                {
                    // Case-insensitive substring test on the postal address city first, then on
                    // the seat city; the else if adds a company at most once even when both match.
                    if (p.Adres.miejscowosc != null && p.Adres.miejscowosc.ToLower().Contains(city.ToLower()))
                        city_filtered.Add(p);
                    else if (p.Siedziba.miejscowosc != null && p.Siedziba.miejscowosc.ToLower().Contains(city.ToLower()))
                        city_filtered.Add(p);
                }
            }
            else if (!string.IsNullOrWhiteSpace(region) && region != "-1")
            {
                foreach (var p in ret)
                {
                    // Only the seat carries a voivodeship, so the region test looks at Siedziba
                    // alone.
                    if (p.Siedziba.wojewodztwo != null && p.Siedziba.wojewodztwo.ToLower().Contains(region.ToLower()))
                    {
                        // Contains keeps an object that appears more than once in ret from being
                        // added twice.
                        if (!city_filtered.Contains(p))
                            city_filtered.Add(p);
                    }
                }
            }
            else
            {
                // With no place filter, every company passes on to the activity step.
                foreach(var p in ret)
                {
                    if(!city_filtered.Contains(p))
                        city_filtered.Add(p);
                }
            }
            List<Podmiot> filtered_by_both = new List<Podmiot>();
            if (!string.IsNullOrWhiteSpace(group) && group != "-1")
            {
                var list = group.Split('-').ToList();
                // Entries are combined with or: each entry adds the companies it matches that are
                // not yet in the result, so output order follows entry order first and input order
                // second. For "81.21-43", companies with class 81.21 come first, then those with
                // any activity in group 43.
                foreach (var gr in list) { 
                    var szukaj = gr.Split('.').ToList();
                    string grupa = "";
                    string klasa = "";
                    // Two parts need group and class to match on one activity; one part needs only
                    // the group.
                    if (szukaj.Count == 2)
                    {
                        grupa = szukaj[0];
                        klasa = szukaj[1];

                        foreach (var p in city_filtered)
                        {
                            if (p.Dzialalnosci.Where(x => x.Grupa == grupa && x.Klasa == klasa).Any())
                            {
                                if (!filtered_by_both.Contains(p))
                                    filtered_by_both.Add(p);
                            }
                        }
                    }
                    else if (szukaj.Count == 1)
                    {
                        grupa = szukaj[0];

                        foreach (var p in city_filtered)
                        {
                            if (p.Dzialalnosci.Where(x => x.Grupa == grupa).Any())
                            {
                                if (!filtered_by_both.Contains(p))
                                    filtered_by_both.Add(p);
                            }
                        }
                    }
                }
            }
            else
            {
                // With no activity filter, the place-filtered list passes through in the same
                // order.
                foreach(var p in city_filtered)
                {
                    if (!filtered_by_both.Contains(p))
                        filtered_by_both.Add(p);
                }
            }

            return filtered_by_both;
            #endregion
        }

        /// <summary>
        /// Same fetch as the three-argument overload, but always from page 1, and each parsed
        /// company is also passed to InsertPodmiotToDatabase, which skips companies whose NIP is
        /// already stored.
        /// </summary>
        public async Task<List<Podmiot>> GetDataFromKRS(string pages, string companyForPage)
        {
            List<string> res = new List<string>();
            List<string> krsList = new List<string>();

            int strony = 1;
            int.TryParse(pages, out strony);
            // Requests pages 1 through strony; an unreadable pages value parses to 0 and means no
            // requests at all.
            for (int i = 0; i < strony; i++)
            {
                try
                {
                    using var httpClient = new HttpClient();
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                    string adres = adresApiKrs + "/dane/krs_podmioty.json?page=" + (i + 1) + "&limit=" + companyForPage;
                    httpClient.BaseAddress = new Uri(adres);


                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
                    var odpowiedz = await httpClient.GetStringAsync(adres);
                    krsList.AddRange(GetIds(odpowiedz));

                }
                catch (Exception ex)
                {
                    throw ex;
                }
            }

            List<string> adresy = new List<string>();
            foreach (var id in krsList)
            {
                adresy.Add(adresApiKrs + "/dane/krs_podmioty/" + id + ".json?layers[]=dzialalnosci&layers[]=emisje_akcji&layers[]=firmy&layers[]=graph&layers[]=jedynyAkcjonariusz&layers[]=komitetZalozycielski&layers[]=nadzor&layers[]=oddzialy&layers[]=prokurenci&layers[]=reprezentacja&layers[]=wspolnicy");
            }

            foreach (var adres in adresy)
            {
                try
                {
                    using var httpClient = new HttpClient();
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls | SecurityProtocolType.Tls11 | SecurityProtocolType.Tls12;

                    httpClient.BaseAddress = new Uri(adres);


                    httpClient.DefaultRequestHeaders.Accept.Clear();
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
                    var odpowiedz = await httpClient.GetStringAsync(adres);
                    res.Add(odpowiedz);

                }
                catch (Exception)
                {
                    // The error text is not company data, so it stays out of the parse.
                }
            }

            // The comma separator is the single character GetListStringFromJson steps over after
            // each closing brace before it starts the next chunk.
            string input = RemoveUnicode(string.Join(",", res.ToArray()));
           
            List<string> companiesStringList = GetListStringFromJson(input);
            List<Podmiot> ret = new List<Podmiot>();
            foreach (var com in companiesStringList)
            {
                // An exception from InsertPodmiotToDatabase ends the whole call without a result,
                // while companies written before it remain in the database.
                Podmiot p = ParsePodmiot(com);
                ret.Add(p);
                InsertPodmiotToDatabase(p);
            }

            return ret;
        }

        /// <summary>
        /// One page of ten companies, which are also stored.
        /// </summary>
        public async Task<List<Podmiot>> GetDataFromKRS()
        {
            return await GetDataFromKRS("1","10");
        }

        /// <summary>
        /// Collects the digits of each "id":"digits" pair in input, in order of appearance and with
        /// repeats kept; an unquoted id or one with any non-digit character is not matched.
        /// Example: ..."id":"123"... yields "123".
        /// </summary>
        private List<string> GetIds(string input)
        {
            List<string> s = new List<string>();
            var x = "\"id\":\"[0-9]+\"";

            Regex rgx = new Regex(x);
            for (Match m = rgx.Match(input); m.Success; m = m.NextMatch())
            {
                // The outer match holds exactly one run of digits, so the first digit match is the
                // whole id.
                var reg = "[0-9]+";
                Regex r = new Regex(reg);
                Match m1 = r.Match(m.Value);
                s.Add(m1.Value);
            }
            return s;
        }

        /// <summary>
        /// Escapes not in this list stay in the parsed fields as six-character sequences, and a few
        /// entries map to plain ASCII letters or a dash rather than the escaped character. No
        /// replacement contains a backslash, so the order of the Replace calls does not change the
        /// result.
        /// </summary>
        private string RemoveUnicode(string s)
        {
            return s
                .Replace("\\u00d3", "Ó")
                .Replace("\\u0141", "Ł")
                .Replace("\\u0104", "Ą")
                .Replace("\\u015a", "Ś")
                .Replace("\\u0143", "Ń")
                .Replace("\\u0106", "Ć")
                .Replace("\\u017b", "Ż")
                .Replace("\\u0118", "Ę")
                .Replace("\\u00f3", "ó")
                .Replace("\\u0105", "ą")
                .Replace("\\u0119", "ę")
                .Replace("\\u0142", "ł")
                .Replace("\\u0179", "Ź")
                .Replace("\\u015b", "ś")
                .Replace("\\u0144", "ń")
                .Replace("\\u017a", "ź")
                .Replace("\\u017c", "ż").Replace("\\u0107", "ć")
                .Replace("\\u00c2", "A")
                .Replace("\\u00dc", "U")
                .Replace("\\u00a7", "S")
                .Replace("\\u017d", "Ź")
                .Replace("\\u010c", "Ć")
                .Replace("\\u00c9","E")
                .Replace("\\u2022","-")
                .Replace("\\u00c1", "A");
        }

        /// <summary>
        /// Fills a Podmiot from one company chunk with one regex per field; each takes the first
        /// match anywhere in the chunk, and a field with no match stays null. Most fields strip
        /// quotes and backslashes from the whole match and keep the part after the first colon:
        /// "krs_podmioty.nip":"123" becomes krs_podmioty.nip:123 and yields 123, and a colon inside
        /// such a value cuts it off there.
        /// </summary>
        private Podmiot ParsePodmiot(string company)
        {
            Podmiot p = new Podmiot();

            #region Adres

            // Adres and Siedziba are created even when their text is missing, so later code can
            // read their members without null checks.
            p.Adres = new Adres();

            // The lazy (.*?) stops at the first quote character, so an escaped quote inside the
            // value ends the match early.
            var x = "\"krs_podmioty.adres\":\"(.*?)\"";

            Regex rgx = new Regex(x);
            Match m = rgx.Match(company);
            if (m.Success)
            {
                var result = m.Value;
                var array = result.Replace("\"", "").Replace("\\", "").Split(':')[1].Split(',');
                // Exactly seven comma-separated parts are expected: street, nr, lok., miejsc.,
                // kod, poczta and kraj. Any other count, such as a comma inside the street name,
                // leaves every address field null. Labels are removed together with their spaces,
                // so " nr 5" becomes 5.
                if (array.Count() == 7)
                {
                    p.Adres.ulica = array[0];
                    p.Adres.numerDomu = array[1].Replace(" nr ", "");
                    p.Adres.numerMieszkania = array[2].Replace(" lok. ", "");
                    p.Adres.miejscowosc = array[3].Replace(" miejsc. ", "");
                    p.Adres.kod = array[4].Replace(" kod ", "");
                    p.Adres.poczta = array[5].Replace(" poczta ", "");
                    p.Adres.kraj = array[6].Replace(" kraj ", "");
                }
            }
            #endregion
            #region DataRejestracji
            x = "\"krs_podmioty.data_rejestracji\":\"(.*?)\"";

            rgx = new Regex(x);
            m = rgx.Match(company);
            if (m.Success)
                p.DataRejestracji = m.Value.Replace("\"", "").Replace("\\", "").Split(':')[1];

            #endregion
            #region Email

            x = "\"krs_podmioty.email\":\"(.*?)\"";

            rgx = new Regex(x);
            m = rgx.Match(company);
            if (m.Success)
                p.Email = m.Value.Replace("\"", "").Replace("\\", "").Split(':')[1];

            #endregion
            #region ID        

            // This pattern has no krs_podmioty prefix, so it takes the first "id" key anywhere in
            // the chunk, whatever object it belongs to.
            x = "\"id\":\"(.*?)\"";

            rgx = new Regex(x);
            m = rgx.Match(company);
            if (m.Success)
            {
                var id = m.Value.Replace("\"", "").Replace("\\", "").Split(':')[1];
                // Pads on the left with zeros to ten characters: id "12345" gives KRS
                // "0000012345". An id of ten or more characters leaves KRS null.
                if (id.Length < 10)
                {
                    for (int i = 0; i < 10 - id.Length; i++)
                    {
                        p.KRS += "0";
                    }
                    p.KRS += id;
                }
            }
            #endregion
            #region name

            // Unlike the lazy patterns, this one steps over backslash escapes, so a name with
            // escaped quotes is read whole; removing the backslashes then turns A \"B\" into A
            // "B".
            x = "\"krs_podmioty.nazwa\":\"((?:\\\\.|[^\"\\\\])*)\"";

            rgx = new Regex(x);
            m = rgx.Match(company);
            if (m.Success)
                p.Nazwa = m.Groups[1].Value.Replace("\\", "");

            #endregion
            #region Short Name
            x = "\"krs_podmioty.nazwa_skrocona\":\"((?:\\\\.|[^\"\\\\])*)\"";

            rgx = new Regex(x);
            m = rgx.Match(company);
            if (m.Success)
                p.NazwaSkrocona = m.Groups[1].Value.Replace("\\", "");

            #endregion
            #region NazwaOrganuReprezentanta

            x = "\"krs_podmioty.nazwa_organu_reprezentacji\":\"(.*?)\"";

            rgx = new Regex(x);
            m = rgx.Match(company);
            if (m.Success)
                p.NazwaOrganuReprezentanta = m.Value.Replace("\"", "").Replace("\\", "").Split(':')[1];

            #endregion
            #region Nip

            x = "\"krs_podmioty.nip\":\"(.*?)\"";

            rgx = new Regex(x);
            m = rgx.Match(company);
            if (m.Success)
                p.Nip = m.Value.Replace("\"", "").Replace("\\", "").Split(':')[1];

            #endregion
            #region OznaczenieFormyPrawnej

            x = "\"krs_podmioty.forma_prawna_str\":\"(.*?)\"";

            rgx = new Regex(x);
            m = rgx.Match(company);
            if (m.Success)
                p.OznaczenieFormyPrawnej = m.Value.Replace("\"", "").Replace("\\", "").Split(':')[1];

            #endregion
            #region Regon

            x = "\"krs_podmioty.regon\":\"(.*?)\"";

            rgx = new Regex(x);
            m = rgx.Match(company);
            if (m.Success)
                p.Regon = m.Value.Replace("\"", "").Replace("\\", "").Split(':')[1];

            #endregion
            #region Siedziba

            p.Siedziba = new Siedziba();
            x = "\"krs_podmioty.siedziba\":\"(.*?)\"";

            rgx = new Regex(x);
            m = rgx.Match(company);
            if (m.Success)
            {
                var result = m.Value;
                var array = result.Replace("\"", "").Replace("\\", "").Split(':')[1].Split(',');
                // Five parts are expected: kraj, woj., powiat, gmina and miejsc. The first part
                // has no leading space, so its label is removed as "kraj " with no space in front.
                if (array.Count() == 5)
                {
                    p.Siedziba.kraj = array[0].Replace("kraj ", "");
                    p.Siedziba.wojewodztwo = array[1].Replace(" woj. ", "");
                    p.Siedziba.powiat = array[2].Replace(" powiat ", "");
                    p.Siedziba.gmina = array[3].Replace(" gmina ", "");
                    p.Siedziba.miejscowosc = array[4].Replace(" miejsc. ", "");
                }
            }
            #endregion
            #region SposobReprezentancji

            x = "\"krs_podmioty.sposob_reprezentacji\":\"(.*?)\"";

            rgx = new Regex(x);
            m = rgx.Match(company);
            if (m.Success)
                p.SposobReprezentancji = m.Value.Replace("\"", "").Replace("\\", "").Split(':', 2)[1];

            #endregion
            #region StronaInternetowa

            // Split with a limit of two keeps everything after the first colon, so a web address
            // with its own scheme colon is not cut short; SposobReprezentancji above is read the
            // same way.
            x = "\"krs_podmioty.www\":\"(.*?)\"";

            rgx = new Regex(x);
            m = rgx.Match(company);
            if (m.Success)
                p.StronaInternetowa = m.Value.Replace("\"", "").Replace("\\", "").Split(':', 2)[1];

            #endregion
            #region WysokoscKapitaluZakladowego

            // The capital is matched as an unquoted value ending at the next comma, and quotes and
            // commas are then removed, so "krs_podmioty.wartosc_kapital_zakladowy":5000.00, yields
            // 5000.00. A comma inside the value ends it early.
            x = "\"krs_podmioty.wartosc_kapital_zakladowy\":(.*?),";

            rgx = new Regex(x);
            m = rgx.Match(company);
            if (m.Success)
                p.wysokoscKapitaluZakladowego = m.Value.Replace("\"", "").Replace("\\", "").Replace(",","").Split(':')[1];

            #endregion
            #region Wspolnicy
            #region wspolnicy
            string wspolnicyString = GetInsideString(company, "wspolnicy\":[");

            #endregion
            #region reprezentanci
            string reprezentacjaString = GetInsideString(company, "reprezentacja\":[");

            #endregion
            #region dzialalnosc
            // The activity array is cut out as raw text and parsed separately; see GetInsideString
            // and ParsujDzialalnosci.
            string dzialalnosciString = GetInsideString(company, "dzialalnosci\":[");

            p.Dzialalnosci = new List<Dzialalnosc>();
            p.Reprezentanci = new List<Reprezentant>();
            p.Wspolnicy = new List<Wspolnik>();

            // A missing or empty array leaves Dzialalnosci as an empty list.
            if (dzialalnosciString.Length != 0)
            {
                p.Dzialalnosci.AddRange(ParsujDzialalnosci(dzialalnosciString));
                
            }

            // No social data is read from the register, so a parsed company always has an empty
            // Socjal list, and InsertPodmiotToDatabase writes no krs_social rows for it.
            p.Socjal = new List<Socjal>();

            #endregion
            #endregion
            
            return p;
        }

        /// <summary>
        /// Turns the text of the activity array into Dzialalnosc items: the text is split into
        /// object chunks, and each chunk's "str" value becomes CalyString, whose first two
        /// comma-separated parts give group and class. Example: "81, 29, Z, POZOSTAŁE SPRZĄTANIE"
        /// gives Grupa 81 and Klasa 29. A chunk without a str value is dropped.
        /// </summary>
        private List<Dzialalnosc> ParsujDzialalnosci(string dzialalnosciString)
        {
            List<Dzialalnosc> ret = new List<Dzialalnosc>();
            var array = GetListStringFromJson(dzialalnosciString);
            foreach (var arr in array)
            {
                Dzialalnosc dzial = new Dzialalnosc();
                string x = "\"str\":\"(.*?)\"";
                Regex rgx = new Regex(x);
                Match m = rgx.Match(arr);
                if (m.Success)
                {
                    dzial.CalyString = m.Value.Replace("\"", "").Replace("\\", "").Split(':')[1];
                    var tab = dzial.CalyString.Split(',');
                    // Three or more parts are needed; with fewer, the item is kept with null Grupa
                    // and Klasa, which InsertPodmiotToDatabase then stores as the code ".".
                    if (tab.Length > 2)
                    {
                        dzial.Grupa = tab[0].Trim();
                        dzial.Klasa = tab[1].Trim();
                    }
                    ret.Add(dzial);
                }
            }

            return ret;
        }
        
        /// <summary>
        /// Returns the raw text after the first occurrence of key up to the first ']', which for
        /// keys ending in [ is that array's content without its brackets. A ']' anywhere in the
        /// content, even inside a string, ends the result there. Example:
        /// dzialalnosci":[{"str":"a"},{"str":"b"}] yields {"str":"a"},{"str":"b"}, and an empty
        /// array yields an empty string.
        /// </summary>
        private string GetInsideString(string input,string key)
        {
            var poczatek = input.IndexOf(key);
            // If the key is absent, the list is empty.
            if (poczatek < 0)
                return "";
            poczatek += key.Length;
            int nawiasy = 0;
            var after = input.Substring(poczatek).ToArray();
            string dalej = "";
            for (int i = 0; i < after.Length; i++)
            {
                if (after[i] == ']')
                {
                    break;
                }
                dalej += after[i];
                if (after[i] == '{')
                {
                    nawiasy++;
                }
                if (after[i] == '}')
                {
                    nawiasy--;
                }
            }

            return dalej;
        }

        /// <summary>
        /// Loads every stored company with no filter or paging, then runs the same two per-company
        /// queries and the same translation as GetDataFromDataBaseWithArguments.
        /// </summary>
        public async Task<List<Podmiot>> GetDataFromDtaBase()
        {
            DataTable podmioty = Baza.Select("select kp_nip, kp_miejscowosc, kp_regon, kp_forma_prawna_typ_id, kp_siedziba, kp_kapital_zakladowy, kp_nazwa, kp_www, kp_forma_prawna_str, kp_firma, kp_nazwa_skrocona, kp_krs, kp_adres_email, kp_forma_prawna_id, kp_data_rejestracji, kp_adres from krs_podmioty");
            List<PodmiotyTemp> podmiotyZBazy = new List<PodmiotyTemp>();
            for (int i = 0; i < podmioty.Rows.Count; i++)
            {

                PodmiotyTemp podmiot = new PodmiotyTemp()
                {
                    kp_adres = podmioty.Rows[i]["kp_adres"].ToString(),
                    kp_miejscowosc = podmioty.Rows[i]["kp_miejscowosc"].ToString(),
                    kp_regon = podmioty.Rows[i]["kp_regon"].ToString(),
                    kp_forma_prawna_typ_id = podmioty.Rows[i]["kp_forma_prawna_typ_id"].ToString(),
                    kp_siedziba = podmioty.Rows[i]["kp_siedziba"].ToString(),
                    kp_kapital_zakladowy = podmioty.Rows[i]["kp_kapital_zakladowy"].ToString(),
                    kp_nazwa = podmioty.Rows[i]["kp_nazwa"].ToString(),
                    kp_www = podmioty.Rows[i]["kp_www"].ToString(),
                    kp_forma_prawna_str = podmioty.Rows[i]["kp_forma_prawna_str"].ToString(),
                    kp_firma = podmioty.Rows[i]["kp_firma"].ToString(),
                    kp_krs = podmioty.Rows[i]["kp_krs"].ToString(),
                    kp_nazwa_skrocona = podmioty.Rows[i]["kp_nazwa_skrocona"].ToString(),
                    kp_adres_email = podmioty.Rows[i]["kp_adres_email"].ToString(),
                    kp_forma_prawna_id = podmioty.Rows[i]["kp_forma_prawna_id"].ToString(),
                    kp_data_rejestracji = podmioty.Rows[i]["kp_data_rejestracji"].ToString(),
                    kp_nip = podmioty.Rows[i]["kp_nip"].ToString()
                };

                DataTable dzialalnosci = Baza.Select($"SELECT * FROM firmy.krs_dzialalnosci where kd_kp_nip = '{Escape(podmiot.kp_nip)}'");
                podmiot.dzialalnosci = new List<DzialalnosciTemp>();
                for (int j = 0; j < dzialalnosci.Rows.Count; j++)
                {
                    DzialalnosciTemp dzialalnosc = new DzialalnosciTemp();
                    dzialalnosc.kd_kp_nip = dzialalnosci.Rows[j]["kd_kp_nip"].ToString();
                    dzialalnosc.kd_pkd = dzialalnosci.Rows[j]["kd_pkd"].ToString();
                    dzialalnosc.kd_przewazajaca = dzialalnosci.Rows[j]["kd_przewazajaca"].ToString();
                    podmiot.dzialalnosci.Add(dzialalnosc);
                }

                DataTable sociale = Baza.Select($"SELECT ks_kp_nip, ks_www_facebook, ks_www_twitter, ks_google_www, ks_google_reviews, ks_google_rating, ks_google_facebook, ks_google_twitter, ks_twitter_www, reactions, comments, shares, likes, loves, wows, hahas, sads, angrys, comments_rate FROM firmy.krs_social  where ks_kp_nip =  '{Escape(podmiot.kp_nip)}'");
                podmiot.Socjal = new List<SocjalTemp>();
                for (int j = 0; j < sociale.Rows.Count; j++)
                {
                    SocjalTemp s1 = new SocjalTemp();
                    s1.ks_facebook_www = sociale.Rows[j]["ks_www_facebook"].ToString();
                    s1.ks_google_facebook = sociale.Rows[j]["ks_google_facebook"].ToString();
                    s1.ks_google_rating = sociale.Rows[j]["ks_google_rating"].ToString();
                    s1.ks_google_reviews = sociale.Rows[j]["ks_google_reviews"].ToString();
                    s1.ks_google_twitter = sociale.Rows[j]["ks_google_twitter"].ToString();
                    s1.ks_google_www = sociale.Rows[j]["ks_google_www"].ToString();
                    s1.ks_kp_nip = sociale.Rows[j]["ks_kp_nip"].ToString();
                    s1.ks_twitter_www = sociale.Rows[j]["ks_twitter_www"].ToString();
                    s1.ks_www_facebook = sociale.Rows[j]["ks_www_facebook"].ToString();
                    s1.ks_www_twitter = sociale.Rows[j]["ks_www_twitter"].ToString();
                    s1.comments = sociale.Rows[j]["comments"].ToString();
                    s1.shares = sociale.Rows[j]["shares"].ToString();
                    s1.likes = sociale.Rows[j]["likes"].ToString();
                    s1.loves = sociale.Rows[j]["loves"].ToString();
                    s1.wows = sociale.Rows[j]["wows"].ToString();
                    s1.hahas = sociale.Rows[j]["hahas"].ToString();
                    s1.sads = sociale.Rows[j]["sads"].ToString();
                    s1.angrys = sociale.Rows[j]["angrys"].ToString();
                    s1.comments_rate = sociale.Rows[j]["comments_rate"].ToString();
                    s1.reactions = sociale.Rows[j]["reactions"].ToString();

                    podmiot.Socjal.Add(s1);
                }
                podmiotyZBazy.Add(podmiot);
            }
            List<Podmiot> podmiotyWlasciwe = TranslatePodmiotyZBazy(podmiotyZBazy);
            return podmiotyWlasciwe;
        }

        /// <summary>
        /// Writes a company with its activities and social rows unless a krs_podmioty row with the
        /// same NIP exists; in that case nothing is written and the stored data is not updated.
        /// Address and seat go into single columns as labelled comma-separated text that
        /// TranslatePodmiotyZBazy and the SQL filters read back, so labels and part counts here
        /// must match theirs.
        /// </summary>
        private void InsertPodmiotToDatabase(Podmiot podmiot)
        {
            // Escape(null) is null and concatenates as nothing, so a company without a NIP is
            // looked up as kp_nip = ''.
            var a = Baza.SelectString("select kp_nip from krs_podmioty where kp_nip = '" + Escape(podmiot.Nip) + "'");
            if (!string.IsNullOrWhiteSpace(a))
                return;
            string adresSiedziba = "";
            if (podmiot.Siedziba != null)
            {
                // Five labelled parts, matching the five-part split on reading. A comma inside any
                // value adds a part, and the reader then leaves all seat fields empty.
                adresSiedziba = $"kraj {podmiot.Siedziba.kraj}, woj. {podmiot.Siedziba.wojewodztwo}, powiat {podmiot.Siedziba.powiat}, gmina {podmiot.Siedziba.gmina}, miejsc. {podmiot.Siedziba.miejscowosc}";
            }
            else
            {
                // Four commas give five empty parts, so the reader's count check still passes and
                // yields empty fields.
                adresSiedziba = ",,,,";
            }


            string adres = "";
            if (podmiot.Adres != null)
            {
                // Seven labelled parts for the seven-part split in TranslatePodmiotyZBazy:
                // numerDomu 5 is stored as ", nr 5" and read back as 5 once " nr " is removed.
                adres = $"{podmiot.Adres.ulica}, nr {podmiot.Adres.numerDomu}, lok. {podmiot.Adres.numerMieszkania}, miejsc. {podmiot.Adres.miejscowosc}, kod {podmiot.Adres.kod}, poczta {podmiot.Adres.poczta}, kraj {podmiot.Adres.kraj}";
            }
            else
            {
                // Six commas give seven empty parts, for the same count check.
                adres = ",,,,,,";
            }

            // Columns not listed, such as kp_miejscowosc and kp_firma, are left to the table's
            // defaults.
            Baza.Dodaj("INSERT INTO krs_podmioty (kp_nip, kp_regon, kp_siedziba, kp_kapital_zakladowy, kp_nazwa, kp_www, kp_forma_prawna_str, kp_nazwa_skrocona, kp_krs, kp_adres_email,  kp_data_rejestracji, kp_adres)" +
                " values ('" + Escape(podmiot.Nip) +
                "', '" + Escape(podmiot.Regon) +
                "','" + Escape(adresSiedziba) +
                "', '" + Escape(podmiot.wysokoscKapitaluZakladowego) +
                "', '" + Escape(podmiot.Nazwa) +
                "', '" + Escape(podmiot.StronaInternetowa) +
                "', '" + Escape(podmiot.OznaczenieFormyPrawnej) +
                "', '" + Escape(podmiot.NazwaSkrocona) +
                "', '" + Escape(podmiot.KRS) +
                "', '" + Escape(podmiot.Email) +
                "',  '" + Escape(podmiot.DataRejestracji) +
                "', '" + Escape(adres) + "')");

            // Each activity is stored with its full text and a code of group and class joined by a
            // dot, such as 81.21, the form the SQL group filter and TranslatePodmiotyZBazy read;
            // kd_przewazajaca is not written.
            foreach (var d in podmiot.Dzialalnosci)
            {
                Baza.Dodaj("INSERT INTO krs_dzialalnosci (kd_str, kd_pkd, kd_kp_nip) values ('" + Escape(d.CalyString) + "','" + Escape(d.Grupa) + "." + Escape(d.Klasa) + "','" + Escape(podmiot.Nip) + "')");
            }
            // ks_facebook_www goes into the ks_www_facebook column, the one the readers load into
            // both Facebook fields.
            foreach(var d in podmiot.Socjal)
            {
                Baza.Dodaj("INSERT INTO krs_social (ks_kp_nip, ks_www_facebook, ks_www_twitter, ks_google_www, ks_google_reviews, ks_google_rating, ks_google_facebook, ks_google_twitter, ks_twitter_www, reactions, comments, shares, likes, loves, wows, hahas, sads, angrys, comments_rate) values ('" + Escape(podmiot.Nip) + "', '" + Escape(d.ks_facebook_www) + "' , '" + Escape(d.ks_www_twitter) + "', '" + Escape(d.ks_google_www) + "', '" + Escape(d.ks_google_reviews) + "', '" + Escape(d.ks_google_rating) + "', '" + Escape(d.ks_google_facebook) + "', '" + Escape(d.ks_google_twitter) + "', '" + Escape(d.ks_twitter_www) + "', '" + Escape(d.reactions) + "', '" + Escape(d.comments) + "', '" + Escape(d.shares) + "', '" + Escape(d.likes) + "', '" + Escape(d.loves) + "', '" + Escape(d.wows) + "', '" + Escape(d.hahas) + "', '" + Escape(d.sads) + "', '" + Escape(d.angrys) + "', '" + Escape(d.comments_rate) + "')");
            }
        }

        /// <summary>
        /// Converts row holders into Podmiot objects by splitting the address, seat and
        /// activity-code strings that InsertPodmiotToDatabase writes. Data the tables do not hold
        /// comes back as null for the representation fields and as empty lists for representatives
        /// and partners.
        /// </summary>
        private List<Podmiot> TranslatePodmiotyZBazy(List<PodmiotyTemp> podmiotyZBazy)
        {
            List<Podmiot> podmioty = new List<Podmiot>();
            foreach (var p in podmiotyZBazy)
            {
                var pod = new Podmiot();

                pod.Adres = new Adres();
                // kp_adres must not be null; the readers fill it through ToString, and an empty
                // string splits into one part, which leaves the address fields null.
                var adres = p.kp_adres.Split(',');
                if (adres.Count() == 7)
                {
                    pod.Adres.ulica = adres[0];
                    pod.Adres.numerDomu = adres[1].Replace(" nr ", "");
                    pod.Adres.numerMieszkania = adres[2].Replace(" lok. ", "");
                    pod.Adres.miejscowosc = adres[3].Replace(" miejsc. ", "");
                    pod.Adres.kod = adres[4].Replace(" kod ", "");
                    pod.Adres.poczta = adres[5].Replace(" poczta ", "");
                    pod.Adres.kraj = adres[6].Replace(" kraj ", "");
                }

                pod.DataRejestracji = p.kp_data_rejestracji;

                pod.Dzialalnosci = new List<Dzialalnosc>();
                foreach (var dzi in p.dzialalnosci)
                {
                    Dzialalnosc dzialalnosc = new Dzialalnosc();
                    // "81.21" splits into Grupa 81 and Klasa 21; a code with no dot sets only
                    // Grupa, and the stored code "." gives two empty strings.
                    var split = dzi.kd_pkd.Split('.').ToList();
                    if (split.Count > 1)
                    {
                        dzialalnosc.Grupa = split[0];
                        dzialalnosc.Klasa = split[1];
                    } else if (split.Count > 0)
                        dzialalnosc.Grupa = split[0];
                    pod.Dzialalnosci.Add(dzialalnosc);
                }

                pod.Socjal = new List<Socjal>();
                foreach (var soc in p.Socjal)
                {
                    Socjal socjal = new Socjal();

                    socjal.ks_facebook_www = soc.ks_facebook_www;
                    socjal.ks_google_facebook = soc.ks_google_facebook;
                    socjal.ks_google_rating = soc.ks_google_rating;
                    socjal.ks_google_reviews = soc.ks_google_reviews;
                    socjal.ks_google_twitter = soc.ks_google_twitter;
                    socjal.ks_google_www = soc.ks_google_www;
                    socjal.ks_kp_nip = soc.ks_kp_nip;
                    socjal.ks_twitter_www = soc.ks_twitter_www;
                    socjal.ks_www_facebook = soc.ks_www_facebook;
                    socjal.ks_www_twitter = soc.ks_www_twitter;
                    socjal.comments = soc.comments;
                    socjal.shares = soc.shares;
                    socjal.likes = soc.likes;
                    socjal.loves = soc.loves;
                    socjal.wows = soc.wows;
                    socjal.hahas = soc.hahas;
                    socjal.sads = soc.sads;
                    socjal.angrys = soc.angrys;
                    socjal.comments_rate = soc.comments_rate;
                    socjal.reactions = soc.reactions;

                    pod.Socjal.Add(socjal);
                }



                pod.Email = p.kp_adres_email;
                pod.KRS = p.kp_krs;
                pod.Nazwa = p.kp_nazwa;
                // Neither representation field is stored, so companies read from the database
                // never carry them.
                pod.NazwaOrganuReprezentanta = null;
                pod.Nip = p.kp_nip;
                pod.OznaczenieFormyPrawnej = p.kp_forma_prawna_str;
                pod.Regon = p.kp_regon;
                pod.Reprezentanci = new List<Reprezentant>();
                pod.Siedziba = new Siedziba();
                // The first seat part has no leading space, hence "kraj " with only a trailing
                // space.
                var siedziba = p.kp_siedziba.Split(',');
                if (siedziba.Count() == 5)
                {
                    pod.Siedziba.kraj = siedziba[0].Replace("kraj ", "");
                    pod.Siedziba.wojewodztwo = siedziba[1].Replace(" woj. ", "");
                    pod.Siedziba.powiat = siedziba[2].Replace(" powiat ", "");
                    pod.Siedziba.gmina = siedziba[3].Replace(" gmina ", "");
                    pod.Siedziba.miejscowosc = siedziba[4].Replace(" miejsc. ", "");
                }

                pod.SposobReprezentancji = null;
                pod.StronaInternetowa = p.kp_www;
                pod.Wspolnicy = new List<Wspolnik>();
                pod.wysokoscKapitaluZakladowego = p.kp_kapital_zakladowy;
                pod.NazwaSkrocona = p.kp_nazwa_skrocona;

                podmioty.Add(pod);
            }
            return podmioty;
        }

        /// <summary>
        /// Cuts text into chunks wherever brace depth returns to zero. A chunk starts at the
        /// previous closing brace and stops just before its own, and the one character after each
        /// closing brace is skipped, so objects must be separated by exactly one character:
        /// "{a},{b}" yields "{a" and "},{b". The field regexes search inside chunks, so the stray
        /// braces do not matter. Any other character at depth zero becomes a chunk of its own, and
        /// braces inside string values are counted too.
        /// </summary>
        private List<string> GetListStringFromJson(string input)
        {
            // A leading space at depth zero would be emitted as an empty chunk, and the skip that
            // follows would jump over the opening brace.
            input = input.TrimStart();

            var toSplit = input.ToCharArray();
            List<string> results = new List<string>();

            // depth counts open braces and start marks where the current chunk begins; empty input
            // yields no chunks.
            int depth = 0;
            int start = 0;

            for (int i = 0; i < toSplit.Length; i++)
            {
                if (toSplit[i] == '{')
                    depth++;
                else
                {
                    if (toSplit[i] == '}')
                        depth--;

                    if (depth == 0)
                    {
                        // i - start leaves out the closing brace at i; start then points at that
                        // brace, so the next chunk begins with it.
                        results.Add(input.Substring(start, i - start));
                        start = i;
                        // Together with the loop's own increment this steps over the separator
                        // after the closing brace, normally the comma from string.Join or between
                        // array items.
                        i++;
                    }
                }

            }

            return results;
        }

        /// <summary>
        /// Builds a fixed sample company with address, seat, two activities, one representative and
        /// one partner, so callers can be exercised without the network or the database.
        /// </summary>
        private Podmiot GetSimpleObject()
        {
            Podmiot p = new Podmiot()
            {
                Adres = new Adres()
                {
                    kod = "11-111",
                    kraj = "Polska",
                    miejscowosc = "Poznań",
                    numerDomu = "1",
                    numerMieszkania = "---",
                    poczta = "Poznań",
                    ulica = "Szeroka"
                },
                Siedziba = new Siedziba()
                {
                    gmina = "Poznań",
                    kraj = "Polska",
                    miejscowosc = "Poznań",
                    powiat = "Poznań",
                    wojewodztwo = "wielkopolskie"
                },
                DataRejestracji = "2002-06-24",
                Email = "asd@aasd.zxc",
                KRS = "123321123",
                Nazwa = "Firma Testowa",
                Nip = "12222222222",
                Regon = "3333333333",
                NazwaOrganuReprezentanta = "Loża szyderców",
                OznaczenieFormyPrawnej = "123123",
                SposobReprezentancji = "Bekon",
                StronaInternetowa = "http://www.firma-testowa.example",
                wysokoscKapitaluZakladowego = "999999",

                Dzialalnosci = new List<Dzialalnosc>() {
                    new Dzialalnosc() {
                        // CalyString follows the comma-separated form of the register, and Grupa
                        // and Klasa equal its first two parts, as ParsujDzialalnosci would derive
                        // them.
                        CalyString = "81, 21, Z, NIESPECJALISTYCZNE SPRZĄTANIE BUDYNKÓW I OBIEKTÓW PRZEMYSŁOWYCH",
                        Grupa = "81",
                        Klasa = "21"
                    },
                    new Dzialalnosc() {
                        CalyString = "81, 29, Z, POZOSTAŁE SPRZĄTANIE",
                        Grupa = "81",
                        Klasa = "29"
                    }
                },
                Reprezentanci = new List<Reprezentant>() {
                    new Reprezentant() {
                        Funkcja = "Prezes szyderców",
                        Imiona = "Zenek",
                        Nazwa = "Bekon",
                        KRS = "22331132",
                        PESEL = "123123",
                        REGON = "1123123"
                    }
                },
                Wspolnicy = new List<Wspolnik>() {
                    new Wspolnik() {
                        // udzialyWartoscCalosc equals udzialyLiczba times
                        // udzialyWartoscJednostkowa: 190 × 50.00 = 9500.00, the same total that
                        // udzialyTekst states.
                        Imiona = "Wojtek",
                        Nazwa = "Ogór",
                        KRS = "123123",
                        PESEL = "1232133123",
                        REGON = "12312312",
                        udzialyLiczba = "190",
                        udzialyTekst = "190 UDZIAŁÓW O ŁĄCZNEJ WARTOŚCI 9.500,00 ZŁ",
                        udzialyWartoscCalosc = "9500.00",
                        udzialyWartoscJednostkowa = "50.00"
                    }
                }
            };

            return p;
        }
    }
}
