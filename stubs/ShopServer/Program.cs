// Stand-in for the shop's REST server (see README).
var app = Microsoft.AspNetCore.Builder.WebApplication.Create(args);
app.Run();
