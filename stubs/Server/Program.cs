// Stand-in of the document-management back end that the proxies talk to (the real one can't be had here).
// Start: dotnet run --project stubs/Server -- --urls http://localhost:5000
stubs.Server.BackEnd.Build(args).Run();
