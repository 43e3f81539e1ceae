// Stand-in for the public KRS register API, written from what ServiceLogic reads: a list of
// company ids page by page, and one company with its layers. Its companies are the JSON files
// under dane/, one file a company, named by its id.
var app = WebApplication.CreateBuilder(args).Build();
var katalog = Path.Combine(app.Environment.ContentRootPath, "dane");

app.MapGet("/dane/krs_podmioty.json", (int page, int limit) =>
{
    var idy = Directory.GetFiles(katalog, "*.json").Select(Path.GetFileNameWithoutExtension).OrderBy(long.Parse);
    return Results.Json(new { Dataobject = idy.Skip((page - 1) * limit).Take(limit).Select(id => new { id }) });
});

app.MapGet("/dane/krs_podmioty/{id:long}.json", (long id) =>
{
    var plik = Path.Combine(katalog, id + ".json");
    return File.Exists(plik) ? Results.Text(File.ReadAllText(plik).Trim(), "application/json") : Results.NotFound();
});

app.Run();
