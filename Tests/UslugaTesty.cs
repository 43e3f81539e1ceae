/*
 * Runs the service in memory through WebApplicationFactory and calls its routes over HTTP, reading
 * each reply both as text and as a Podmiot list. Rows are written straight into MySQL with the
 * same Baza settings the service reads, so the database routes see them. The register tests depend
 * on the KRS API at the configured address. xUnit builds a new class instance for every test while
 * the factory is shared, so the constructor's TRUNCATE runs before each test.
 */
using System.Runtime.Serialization.Json;
using Contracts;
using Microsoft.AspNetCore.Mvc.Testing;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using MySql.Data.MySqlClient;

namespace Tests;

// Each test starts from empty tables of the database that Service/appsettings.json names.
public class UslugaTesty : IClassFixture<WebApplicationFactory<Program>>
{
    readonly WebApplicationFactory<Program> fabryka;
    readonly HttpClient klient;

    public UslugaTesty(WebApplicationFactory<Program> fabryka)
    {
        this.fabryka = fabryka;
        klient = fabryka.CreateClient();
        Wykonaj("TRUNCATE krs_podmioty; TRUNCATE krs_dzialalnosci; TRUNCATE krs_social;");
    }

    /// <summary>
    /// Opens a new connection for each call and runs one non-query. Parameters are bound by name,
    /// so the query must use the same @ names.
    /// </summary>
    void Wykonaj(string zapytanie, params (string, string)[] parametry)
    {
        var baza = fabryka.Services.GetRequiredService<IConfiguration>().GetSection("Baza");
        using var polaczenie = new MySqlConnection($"Server={baza["Adres"]};Database={baza["Nazwa"]};Uid={baza["Login"]};Pwd={baza["Haslo"]};CharacterSet=utf8");
        polaczenie.Open();
        using var polecenie = new MySqlCommand(zapytanie, polaczenie);
        foreach (var (nazwa, wartosc) in parametry)
            polecenie.Parameters.AddWithValue(nazwa, wartosc);
        polecenie.ExecuteNonQuery();
    }

    /// <summary>
    /// Writes one company and then one krs_dzialalnosci row per code. Address and seat are built in
    /// the labelled form that PodmiotyZBazy expects back split into fields; for Poznań the address
    /// is split into ul. Długa|7|2|Poznań|60-001|Poznań|POLSKA.
    /// </summary>
    void DodajPodmiot(string nip, string miasto, string wojewodztwo, params string[] kody)
    {
        Wykonaj("INSERT INTO krs_podmioty (kp_nip, kp_nazwa, kp_www, kp_adres, kp_siedziba) VALUES (@nip, @nazwa, @www, @adres, @siedziba)",
            ("@nip", nip), ("@nazwa", "Firma " + nip), ("@www", "www.firma" + nip + ".pl"),
            ("@adres", $"ul. Długa, nr 7, lok. 2, miejsc. {miasto}, kod 60-001, poczta {miasto}, kraj POLSKA"),
            ("@siedziba", $"kraj POLSKA, woj. {wojewodztwo}, powiat {miasto}, gmina {miasto}, miejsc. {miasto}"));
        foreach (var kod in kody)
            Wykonaj("INSERT INTO krs_dzialalnosci (kd_pkd, kd_kp_nip) VALUES (@kod, @nip)", ("@kod", kod), ("@nip", nip));
    }

    /// <summary>
    /// Fails the test on any non-success status. It returns the body as UTF-8 text, for checks on
    /// exact JSON layout, and as a list read with the same contract serializer the service writes
    /// with.
    /// </summary>
    async Task<(string, List<Podmiot>)> Pobierz(string adres)
    {
        var odpowiedz = await klient.GetAsync(adres);
        odpowiedz.EnsureSuccessStatusCode();
        var bajty = await odpowiedz.Content.ReadAsByteArrayAsync();
        var podmioty = (List<Podmiot>)new DataContractJsonSerializer(typeof(List<Podmiot>)).ReadObject(new MemoryStream(bajty));
        return (System.Text.Encoding.UTF8.GetString(bajty), podmioty);
    }

    /// <summary>
    /// Joins all twelve address and seat fields with pipes so one assertion covers them; a null
    /// field leaves an empty slot.
    /// </summary>
    static string AdresISiedziba(Podmiot p) =>
        string.Join("|", p.Adres.ulica, p.Adres.numerDomu, p.Adres.numerMieszkania, p.Adres.miejscowosc, p.Adres.kod, p.Adres.poczta, p.Adres.kraj)
        + " / " + string.Join("|", p.Siedziba.kraj, p.Siedziba.wojewodztwo, p.Siedziba.powiat, p.Siedziba.gmina, p.Siedziba.miejscowosc);

    [Fact]
    public async Task PrzykladowyPodmiot()
    {
        var (surowy, podmioty) = await Pobierz("/GetDataFromKRSObject");

        // Only the raw text shows member order: Adres with its kod comes first,
        // wysokoscKapitaluZakladowego last.
        Assert.StartsWith("[{\"Adres\":{\"kod\":\"11-111\"", surowy);
        Assert.EndsWith("\"wysokoscKapitaluZakladowego\":\"999999\"}]", surowy);
        var podmiot = Assert.Single(podmioty);
        Assert.Equal("Firma Testowa", podmiot.Nazwa);
        Assert.Equal(new[] { "21", "29" }, podmiot.Dzialalnosci.Select(d => d.Klasa));
    }

    [Fact]
    public async Task PodmiotyZBazy()
    {
        DodajPodmiot("7770001", "Poznań", "wielkopolskie", "81.21", "81.29");

        var (_, podmioty) = await Pobierz("/GetDataFromDtaBase");

        var podmiot = Assert.Single(podmioty);
        Assert.Equal("7770001", podmiot.Nip);
        Assert.Equal("ul. Długa|7|2|Poznań|60-001|Poznań|POLSKA / POLSKA|wielkopolskie|Poznań|Poznań|Poznań", AdresISiedziba(podmiot));
        Assert.Equal("www.firma7770001.pl", podmiot.StronaInternetowa);
        Assert.Null(podmiot.SposobReprezentancji);
        Assert.Equal(new[] { "81/21", "81/29" }, podmiot.Dzialalnosci.Select(d => d.Grupa + "/" + d.Klasa));
    }

    /// <summary>
    /// Segments follow rekordOd/liczba_rekordow/miasto/wojewodztwo/group. With 1 Poznań 81.21, 2
    /// Kalisz 81.29 and 3 Kraków 62.01: group 81 keeps 1 and 2, and 81.21-62 keeps 1 and 3. Kraków
    /// with wielkopolskie still yields 3, and 1/1 skips one row, giving 2.
    /// </summary>
    [Theory]
    [InlineData("0/10/-1/-1/-1", "1 2 3")]
    [InlineData("0/10/Kraków/wielkopolskie/-1", "3")]
    [InlineData("0/10/-1/wielkopolskie/-1", "1 2")]
    [InlineData("0/10/-1/-1/81", "1 2")]
    [InlineData("0/10/-1/-1/81.21", "1")]
    [InlineData("0/10/-1/-1/81.21-62", "1 3")]
    [InlineData("1/1/-1/-1/-1", "2")]
    public async Task PodmiotyZBazyZFiltrem(string argumenty, string nipy)
    {
        DodajPodmiot("1", "Poznań", "wielkopolskie", "81.21");
        DodajPodmiot("2", "Kalisz", "wielkopolskie", "81.29");
        DodajPodmiot("3", "Kraków", "małopolskie", "62.01");

        var (_, podmioty) = await Pobierz("/GetDataFromDataBaseWithArguments/" + argumenty);

        Assert.Equal(nipy, string.Join(" ", podmioty.Select(p => p.Nip)));
    }

    // The register tests need the stand-in stubs/KrsApi running at the address that
    // Service/appsettings.json names; it holds ids 127, 3941, 25807 and 486032.
    [Fact]
    public async Task PodmiotyZRejestruBezZapisu()
    {
        // Read as pageFrom 2, pages 1, companyForPage 2, the expected reply is the third and
        // fourth ids in ascending order, with each KRS padded to ten digits.
        var (_, podmioty) = await Pobierz("/GetDataFromKRS/2/1/2");

        Assert.Equal(new[] { "0000025807", "0000486032" }, podmioty.Select(p => p.KRS));
        var podmiot = podmioty[1];
        Assert.Equal("\"TRANSPORT ŁÓDZKI\" SPÓŁKA Z OGRANICZONĄ ODPOWIEDZIALNOŚCIĄ", podmiot.Nazwa);
        Assert.Equal("7254567890", podmiot.Nip);
        Assert.Equal("5000", podmiot.wysokoscKapitaluZakladowego);
        Assert.Equal("Zarząd: każdy członek zarządu może reprezentować spółkę samodzielnie", podmiot.SposobReprezentancji);
        Assert.Equal("http://www.transport-lodzki.pl", podmiot.StronaInternetowa);
        Assert.Equal("ul. Piotrkowska|100|4|Łódź|90-004|Łódź|POLSKA / POLSKA|łódzkie|Łódź|Łódź|Łódź", AdresISiedziba(podmiot));
        Assert.Equal(new[] { "49/41", "52/29" }, podmiot.Dzialalnosci.Select(d => d.Grupa + "/" + d.Klasa));
        Assert.Empty((await Pobierz("/GetDataFromDtaBase")).Item2);
    }

    [Fact]
    public async Task PodmiotyZRejestruZapisane()
    {
        var (_, pobrane) = await Pobierz("/GetDataFromKRS/1/3");
        // Fetching twice must not duplicate rows. The database still returns exactly the three
        // fetched companies, in the same order.
        await Pobierz("/GetDataFromKRS/1/3");

        var (_, zapisane) = await Pobierz("/GetDataFromDtaBase");

        Assert.Equal(new[] { "7781234567", "6762345678", "5833456789" }, pobrane.Select(p => p.Nip));
        Assert.Equal(pobrane.Select(p => p.Nip + p.KRS + p.Adres.miejscowosc + p.StronaInternetowa),
            zapisane.Select(p => p.Nip + p.KRS + p.Adres.miejscowosc + p.StronaInternetowa));
    }

    [Fact]
    public async Task LiczbaStronNieBedacaLiczbaNicNiePobiera()
    {
        // A non-numeric page count must give an empty list with a success status, since Pobierz
        // fails on any error status.
        var (_, podmioty) = await Pobierz("/GetDataFromKRS/abc/3");

        Assert.Empty(podmioty);
    }
}
