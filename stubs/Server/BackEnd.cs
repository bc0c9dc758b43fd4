// Stand-in of the document-management back end (the 'jasmin' hub): a small working replacement, not the real server.
// Records are kept in memory, bodies are read and written with Newtonsoft.Json as the library does,
// and ExpressionString (PLAIN and LINQ alike) is evaluated with System.Linq.Dynamic.Core against the model type.
// No mail is sent and no PDF is rendered: those are other servers' work.
using com.galnotia.sw.model;
using com.galnotia.sw.model.client.system;
using com.galnotia.sw.model.core.data;
using com.galnotia.sw.model.local.morpheus;
using Newtonsoft.Json;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Dynamic.Core;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.AspNetCore.Routing;
using Microsoft.Extensions.Configuration;

namespace stubs.Server
{
    public class BackEnd
    {
        private readonly Dictionary<Type, IList> Records = new Dictionary<Type, IList>();
        private readonly Dictionary<Guid, DoxFile> Originals = new Dictionary<Guid, DoxFile>();
        private readonly Dictionary<Guid, DoxFile> Previews = new Dictionary<Guid, DoxFile>();
        private readonly Dictionary<Guid, Credential> Sessions = new Dictionary<Guid, Credential>();
        private readonly SemaphoreSlim Gate = new SemaphoreSlim(1);
        private Guid Token;
        private List<Credential> Users;
        private List<Guid> Mandates;

        public static WebApplication Build(string[] Args)
        {
            WebApplication App = WebApplication.CreateBuilder(new WebApplicationOptions { Args = Args, ContentRootPath = AppContext.BaseDirectory }).Build();
            BackEnd BackEnd = new BackEnd
            {
                Token = Guid.Parse(App.Configuration["Token"]),
                Users = App.Configuration.GetSection("Users").Get<List<Credential>>(),
                Mandates = App.Configuration.GetSection("Mandates").Get<List<Guid>>()
            };

            // One request at a time: the stores need no locks
            App.Use(async (Context, Next) => { await BackEnd.Gate.WaitAsync(); try { await Next(Context); } finally { BackEnd.Gate.Release(); } });

            #region Session
            RouteGroupBuilder Open = App.MapGroup("/{SessionId}/sw/core/system/session");
            Open.MapGet("ping/{Token}", (Guid Token) => Token == BackEnd.Token ? Results.Ok() : Results.NotFound());
            // Login opens a session, so its URL carries none
            App.MapPost("/sw/core/system/session/login", async (HttpRequest Request) =>
            {
                Credential Credential = await Read<Credential>(Request);
                Credential User = BackEnd.Users.FirstOrDefault(U => U.Username == Credential?.Username && U.Password == Credential?.Password);
                if (User == null)
                    return Results.Unauthorized();
                Guid Id = Guid.NewGuid();
                BackEnd.Sessions[Id] = User;
                return Json(Id);
            });

            // Every other route needs a session that login opened and logout has not closed
            RouteGroupBuilder Api = App.MapGroup("/{SessionId}/sw").AddEndpointFilter(async (Context, Next) =>
                Guid.TryParse(Context.HttpContext.Request.RouteValues["SessionId"] as string, out Guid Id) && BackEnd.Sessions.ContainsKey(Id) ? await Next(Context) : Results.Unauthorized());
            Api.MapPost("core/system/session/logout/{Id}", (Guid Id) => BackEnd.Sessions.Remove(Id) ? Results.Ok() : Results.NotFound());
            Api.MapGet("core/system/session/changepassword/{Id}/{Current}/{New}", (Guid Id, HttpContext Context) =>
            {
                // The passwords come escaped, and a route value keeps an escaped '/': they are read from the raw path
                string[] Segments = Context.Features.Get<IHttpRequestFeature>().RawTarget.Split('/');
                string Current = Uri.UnescapeDataString(Segments[^2]), New = Uri.UnescapeDataString(Segments[^1]);
                if (!BackEnd.Sessions.TryGetValue(Id, out Credential User) || User.Password != Current)
                    return Results.Unauthorized();
                User.Password = New;
                return Results.Ok();
            });
            Api.MapGet("core/system/session/register/mandate/{Id}/{MandateId}", (Guid MandateId) => BackEnd.Mandates.Contains(MandateId) ? Results.Ok() : Results.NotFound());
            Api.MapPost("core/system/session/get/mandate/{Id}", () => Json(BackEnd.Mandates.Select(M => new Mandate { Id = M })));
            #endregion

            #region Records, for every other AppUrl: '/sw/core/system/language' is com.galnotia.sw.model.core.system.Language
            Api.MapGet("{A}/{B}/{C}/get/all", (string A, string B, string C) => Json(BackEnd.Query(Model(A, B, C), null)));
            Api.MapGet("{A}/{B}/{C}/get/{Id:guid}", (string A, string B, string C, Guid Id) =>
                BackEnd.Find(Model(A, B, C), Id) is BaseClass Record ? Json(Record) : Results.NotFound());
            Api.MapPost("{A}/{B}/{C}/get", async (string A, string B, string C, HttpRequest Request) => Json(BackEnd.Query(Model(A, B, C), await Read<Expression>(Request))));
            Api.MapPost("{A}/{B}/{C}/get/one", async (string A, string B, string C, HttpRequest Request) => Json(BackEnd.Query(Model(A, B, C), await Read<Expression>(Request)).FirstOrDefault()));
            Api.MapPost("{A}/{B}/{C}/get/query", async (string A, string B, string C, HttpRequest Request) => Json(BackEnd.Query(Model(A, B, C), await Read<Expression>(Request))));
            Api.MapPost("{A}/{B}/{C}/add", async (string A, string B, string C, HttpRequest Request) =>
            {
                BackEnd.Add(Model(A, B, C), new[] { await Read<BaseClass>(Request, Model(A, B, C)) });
                return Results.Ok();
            });
            Api.MapPost("{A}/{B}/{C}/add/range", async (string A, string B, string C, HttpRequest Request) =>
            {
                BackEnd.Add(Model(A, B, C), await ReadList(Request, Model(A, B, C)));
                return Results.Ok();
            });
            Api.MapPost("{A}/{B}/{C}/update", async (string A, string B, string C, HttpRequest Request) =>
                BackEnd.Update(Model(A, B, C), new[] { await Read<BaseClass>(Request, Model(A, B, C)) }));
            Api.MapPost("{A}/{B}/{C}/update/range", async (string A, string B, string C, HttpRequest Request) =>
                BackEnd.Update(Model(A, B, C), await ReadList(Request, Model(A, B, C))));
            Api.MapPost("{A}/{B}/{C}/remove", async (string A, string B, string C, HttpRequest Request) =>
                BackEnd.Remove(Model(A, B, C), BackEnd.Query(Model(A, B, C), await Read<Expression>(Request))));
            Api.MapPost("{A}/{B}/{C}/remove/{Id:guid}", (string A, string B, string C, Guid Id) =>
                BackEnd.Find(Model(A, B, C), Id) is BaseClass Record ? BackEnd.Remove(Model(A, B, C), new[] { Record }) : Results.NotFound());
            Api.MapPost("{A}/{B}/{C}/remove/range", async (string A, string B, string C, HttpRequest Request) =>
                BackEnd.Remove(Model(A, B, C), (await ReadList(Request, Model(A, B, C))).Select(R => BackEnd.Find(Model(A, B, C), R.Id)).Where(R => R != null)));
            Api.MapPost("{A}/{B}/{C}/remove/all", (string A, string B, string C) =>
            {
                BackEnd.Of(Model(A, B, C)).Clear();
                return Results.Ok();
            });
            #endregion

            #region Dox
            Api.MapPost("local/morpheus/dox/upload/file", async (HttpRequest Request) =>
            {
                IFormCollection Form = await Request.ReadFormAsync();
                DoxInput DoxInput = Form.ContainsKey("DoxInput") ? JsonConvert.DeserializeObject<DoxInput>(Form["DoxInput"]) : null;
                Dox Dox = new Dox { Id = Guid.NewGuid(), DataFileName = Form["FileName"] };
                Dox.DataFileDescription = string.IsNullOrWhiteSpace(DoxInput?.DataFileDescription) ? Dox.DataFileName : DoxInput.DataFileDescription;
                BackEnd.Add(typeof(Dox), new[] { Dox });
                BackEnd.Originals[Dox.Id] = await ReadFile(Form);
                if (DoxInput?.ConvertDataFileInPdf == true)
                    BackEnd.Previews[Dox.Id] = Preview(BackEnd.Originals[Dox.Id]);
                return Json(Dox);
            });
            Api.MapPost("local/morpheus/dox/update/file/{Id}", async (Guid Id, HttpRequest Request) =>
            {
                if (!BackEnd.Originals.ContainsKey(Id))
                    return Results.NotFound();
                BackEnd.Originals[Id] = await ReadFile(await Request.ReadFormAsync());
                BackEnd.Previews.Remove(Id);
                return Results.Ok();
            });
            Api.MapGet("local/morpheus/dox/get/file/original/{Id}", (Guid Id) => BackEnd.Originals.TryGetValue(Id, out DoxFile File) ? Json(File) : Results.NotFound());
            Api.MapGet("local/morpheus/dox/get/file/preview/pdf/{Id}", (Guid Id) => BackEnd.GetPreview(Id));
            Api.MapGet("local/morpheus/dox/get/file/preview64/pdf/{Id}", (Guid Id) => BackEnd.GetPreview(Id));
            Api.MapGet("local/morpheus/dox/get/grid/{DirectoryId}", (Guid DirectoryId) =>
            {
                List<Dox> Doxs = BackEnd.Of(typeof(Dox)).Cast<Dox>().Where(D => D.DirectoryId == DirectoryId).ToList();
                return Json(new DoxViewGrid { Doxs = Doxs, DoxIndexs = BackEnd.Of(typeof(DoxIndex)).Cast<DoxIndex>().Where(I => Doxs.Any(D => D.Id == I.DoxId)).ToList() });
            });
            Api.MapPost("local/morpheus/dox/search/files/fulltexts", async (HttpRequest Request) =>
            {
                List<string> Texts = await Read<List<string>>(Request);
                return Json(BackEnd.Of(typeof(Dox)).Cast<Dox>().Where(D => Holds(D.DataFileName, Texts) || Holds(D.DataFileDescription, Texts)
                    || (BackEnd.Originals.TryGetValue(D.Id, out DoxFile File) && Holds(Encoding.UTF8.GetString(File.Data), Texts))));
            });
            Api.MapPost("local/morpheus/dox/search/files/grid/fulltexts", async (HttpRequest Request) =>
            {
                List<string> Texts = await Read<List<string>>(Request);
                List<DoxIndex> DoxIndexs = BackEnd.Of(typeof(DoxIndex)).Cast<DoxIndex>().Where(I => Holds(I.Value, Texts)).ToList();
                return Json(BackEnd.Of(typeof(Dox)).Cast<Dox>().Where(D => DoxIndexs.Any(I => I.DoxId == D.Id)));
            });
            Api.MapPost("local/morpheus/dox/update/range/indexs", async (HttpRequest Request) =>
            {
                DoxsIndexs DoxsIndexs = await Read<DoxsIndexs>(Request);
                BackEnd.Store(typeof(Dox), DoxsIndexs.Doxs ?? new List<Dox>());
                BackEnd.Store(typeof(DoxIndex), DoxsIndexs.DoxIndexs ?? new List<DoxIndex>());
                return Results.Ok();
            });
            // No mail is sent: a mail server isn't rebuilt
            Api.MapPost("local/morpheus/dox/email/files", async (HttpRequest Request) =>
                (await Read<DoxEmail>(Request)).IdDoxs?.All(Id => BackEnd.Find(typeof(Dox), Id) != null) == true ? Results.Ok() : Results.NotFound());
            #endregion

            return App;
        }

        #region Store
        private static readonly Dictionary<string, Type> Models = typeof(BaseClass).Assembly.GetTypes().ToDictionary(T => T.FullName, StringComparer.OrdinalIgnoreCase);

        private static Type Model(string A, string B, string C)
        {
            return Models[$"com.galnotia.sw.model.{A}.{B}.{C}"];
        }

        private IList Of(Type Type)
        {
            if (!Records.TryGetValue(Type, out IList List))
                Records[Type] = List = (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(Type));
            return List;
        }

        private BaseClass Find(Type Type, Guid Id)
        {
            return Of(Type).Cast<BaseClass>().FirstOrDefault(R => R.Id == Id);
        }

        private List<BaseClass> Query(Type Type, Expression Expression)
        {
            IEnumerable<BaseClass> Query = Of(Type).Cast<BaseClass>();
            if (Expression != null)
            {
                Delegate Predicate = DynamicExpressionParser.ParseLambda(Type, typeof(bool), Expression.ExpressionString).Compile();
                // As in a database, a record whose member is null doesn't match a call on that member
                Query = Query.Where(R => { try { return (bool)Predicate.DynamicInvoke(R); } catch (TargetInvocationException) { return false; } });
                if (Expression.PageSize > 0)
                    Query = Query.Skip(Expression.Page * Expression.PageSize).Take(Expression.PageSize);
            }
            return Query.ToList();
        }

        private void Add(Type Type, IEnumerable<BaseClass> Entitys)
        {
            foreach (BaseClass Entity in Entitys)
            {
                if (Entity.Id == Guid.Empty)
                    Entity.Id = Guid.NewGuid();
                Of(Type).Add(Entity);
            }
        }

        private IResult Update(Type Type, IList<BaseClass> Entitys)
        {
            if (Entitys.Any(E => Find(Type, E.Id) == null))
                return Results.NotFound();
            Store(Type, Entitys);
            return Results.Ok();
        }

        // Adds the records, or replaces those of the same Id
        private void Store(Type Type, IEnumerable<BaseClass> Entitys)
        {
            foreach (BaseClass Entity in Entitys)
            {
                Of(Type).Remove(Find(Type, Entity.Id));
                Of(Type).Add(Entity);
            }
        }

        private IResult Remove(Type Type, IEnumerable<BaseClass> Entitys)
        {
            foreach (BaseClass Entity in Entitys.ToList())
                Of(Type).Remove(Entity);
            return Results.Ok();
        }
        #endregion

        #region Files
        private static async Task<DoxFile> ReadFile(IFormCollection Form)
        {
            using (MemoryStream Stream = new MemoryStream())
            {
                await Form.Files["File"].CopyToAsync(Stream);
                return new DoxFile { DataFileName = Form["FileName"], Data = Stream.ToArray() };
            }
        }

        // A PDF conversion is a renderer's work: the stand-in's preview is the same bytes under the name with .pdf
        private static DoxFile Preview(DoxFile Original)
        {
            return new DoxFile { DataFileName = Path.ChangeExtension(Original.DataFileName, ".pdf"), Data = Original.Data };
        }

        private IResult GetPreview(Guid Id)
        {
            if (!Originals.TryGetValue(Id, out DoxFile Original))
                return Results.NotFound();
            if (!Previews.ContainsKey(Id))
                Previews[Id] = Preview(Original);
            return Json(Previews[Id]);
        }

        private static bool Holds(string Text, List<string> Texts)
        {
            return Text != null && Texts.Any(T => Text.Contains(T, StringComparison.OrdinalIgnoreCase));
        }
        #endregion

        #region Json
        private static async Task<T> Read<T>(HttpRequest Request, Type Type = null)
        {
            using (StreamReader Reader = new StreamReader(Request.Body))
                return (T)JsonConvert.DeserializeObject(await Reader.ReadToEndAsync(), Type ?? typeof(T));
        }

        private static async Task<List<BaseClass>> ReadList(HttpRequest Request, Type Type)
        {
            return (await Read<IEnumerable>(Request, typeof(List<>).MakeGenericType(Type))).Cast<BaseClass>().ToList();
        }

        private static IResult Json(object Value)
        {
            return Results.Content(JsonConvert.SerializeObject(Value), "application/json");
        }
        #endregion
    }
}
