/*
 * Builds a web app whose GET routes call one shared ServiceLogic instance and return its list of
 * Podmiot as UTF-8 JSON bytes. Database parameters and the register API address are set from
 * configuration before that instance is created and before any request runs.
 */
using System.Runtime.Serialization.Json;
using Contracts;
using Logic;

// Serves each public method of ServiceLogic as one GET route; "-1" in a filter segment means no
// filter, as in ServiceLogic.
var app = WebApplication.CreateBuilder(args).Build();

var baza = app.Configuration.GetSection("Baza");
Baza.ustawParametry(baza["Adres"], baza["Nazwa"], baza["Login"], baza["Haslo"]);
ServiceLogic.adresApiKrs = app.Configuration["AdresApiKrs"];
var logika = new ServiceLogic();

app.MapGet("/GetDataFromKRSObject", async () => Json(await logika.GetDataFromKRSObject()));
app.MapGet("/GetDataFromKRS", async () => Json(await logika.GetDataFromKRS()));
// Path segments reach ServiceLogic as raw strings, so a value such as abc is passed on unparsed
// and unchecked.
app.MapGet("/GetDataFromKRS/{pages}/{companyForPage}", async (string pages, string companyForPage) =>
    Json(await logika.GetDataFromKRS(pages, companyForPage)));
app.MapGet("/GetDataFromKRS/{pageFrom}/{pages}/{companyForPage}", async (string pageFrom, string pages, string companyForPage) =>
    Json(await logika.GetDataFromKRS(pageFrom, pages, companyForPage)));
app.MapGet("/GetDataFromDtaBase", async () => Json(await logika.GetDataFromDtaBase()));
app.MapGet("/GetDataFromDataBaseWithArguments/{rekordOd}/{liczba_rekordow}/{miasto}/{wojewodztwo}/{group}",
    async (string rekordOd, string liczba_rekordow, string miasto, string wojewodztwo, string group) =>
        Json(await logika.GetDataFromDataBaseWithArguments(rekordOd, liczba_rekordow, miasto, wojewodztwo, group)));

app.Run();

// The contract serializer keeps the [DataMember] names and order that Podmiot.cs describes.
static IResult Json(List<Podmiot> podmioty)
{
    var strumien = new MemoryStream();
    new DataContractJsonSerializer(typeof(List<Podmiot>)).WriteObject(strumien, podmioty);
    // ToArray copies every written byte whatever the stream position, so no rewind is needed after
    // WriteObject.
    return Results.Bytes(strumien.ToArray(), "application/json; charset=utf-8");
}
