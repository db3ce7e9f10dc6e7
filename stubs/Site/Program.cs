// Stand-in for the IxnoVik web site (see shared API contract): entry point; serves on --urls (default http://127.0.0.1:5080).
IxnoVik.Site.SiteApp.Create(args).Run();
