/*
 * Drives the Dox proxy against the back end that BackEndFixture starts once for the BackEnd
 * collection, so all tests share one store. Each test uses fresh Guids or random text and asserts
 * only on those, so records left by other tests don't change its results. xUnit builds a new
 * instance for each test, so InitializeAsync reconnects and logs in before every one.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using com.galnotia.sw.model.local.morpheus;
using Xunit;

namespace com.galnotia.sw.client.proxy.standard.tests
{
    [Collection("BackEnd")]
    public class DoxTests : IAsyncLifetime
    {
        private readonly BackEndFixture Fixture;

        /// <summary>
        /// This is the proxy type, not the model Dox brought in by the using directive.
        /// </summary>
        private local.morpheus.Dox Proxy;

        public DoxTests(BackEndFixture Fixture)
        {
            this.Fixture = Fixture;
        }

        public async Task InitializeAsync()
        {
            await Fixture.ReadyAsync();
            Proxy = new local.morpheus.Dox(Fixture.ConnectionString);
        }

        public Task DisposeAsync() => Task.CompletedTask;

        private static byte[] Bytes(string Text) => Encoding.UTF8.GetBytes(Text);

        [Fact]
        public async Task UploadAndUpdateFile()
        {
            Dox Described = await Proxy.UploadFileAsync(Bytes("first"), "a.txt", new DoxInput { DataFileDescription = "described" });
            Assert.Equal("a.txt", Described.DataFileName);
            Assert.Equal("described", Described.DataFileDescription);
            // Without a DoxInput, the description is expected to fall back to the file name.
            Assert.Equal("b.txt", (await Proxy.UploadFileAsync(Bytes("b"), "b.txt")).DataFileDescription);

            Assert.True(await Proxy.UpdateFileAsync(Bytes("second"), "a.txt", Described.Id));
            Assert.Equal(Bytes("second"), (await Proxy.GetFileOriginalByDoxIdAsync(Described.Id)).Data);

            // Empty content is expected to be refused: null from an upload and false from an
            // update.
            Assert.Null(await Proxy.UploadFileAsync(new byte[0], "c.txt"));
            Assert.False(await Proxy.UpdateFileAsync(new byte[0], "a.txt", Described.Id));
        }

        [Fact]
        public async Task DownloadFile()
        {
            Dox Dox = await Proxy.UploadFileAsync(Bytes("hello"), "note.txt", new DoxInput { ConvertDataFileInPdf = true });

            Assert.Equal(Bytes("hello"), (await Proxy.GetFileOriginalByDoxIdAsync(Dox.Id)).Data);
            DoxFile Preview = await Proxy.GetFilePreviewPdfByDoxIdAsync(Dox.Id);
            Assert.Equal("note.pdf", Preview.DataFileName);
            Assert.Equal(Bytes("hello"), Preview.Data);
            Assert.Equal("note.pdf", (await Proxy.GetFilePreview64PdfByDoxIdAsync(Dox.Id)).DataFileName);
            // An Id with no file is expected to give null rather than throw.
            Assert.Null(await Proxy.GetFileOriginalByDoxIdAsync(Guid.NewGuid()));
        }

        [Fact]
        public async Task GridOfDirectory()
        {
            Guid DirectoryId = Guid.NewGuid();
            Dox Inside = new Dox { Id = Guid.NewGuid(), DirectoryId = DirectoryId };
            // The second Dox sits in another directory and must be left out of the grid.
            await Proxy.AddRangeAsync(new List<Dox> { Inside, new Dox { Id = Guid.NewGuid(), DirectoryId = Guid.NewGuid() } });
            await new local.morpheus.DoxIndex(Fixture.ConnectionString).AddAsync(new DoxIndex { Id = Guid.NewGuid(), DoxId = Inside.Id, Value = "v" });

            DoxViewGrid Grid = await Proxy.GetGridByDirectoryIdAsync(DirectoryId);
            Assert.Equal(Inside.Id, Grid.Doxs.Single().Id);
            Assert.Equal("v", Grid.DoxIndexs.Single().Value);
        }

        [Fact]
        public async Task SearchFiles()
        {
            // A random hex string, so that only this test's records can match it in the shared
            // store.
            string Text = Guid.NewGuid().ToString("N");
            Dox InFile = await Proxy.UploadFileAsync(Bytes("text " + Text), "x.txt");
            Dox InDescription = new Dox { Id = Guid.NewGuid(), DataFileDescription = "about " + Text + "2" };
            await Proxy.AddAsync(InDescription);
            await new local.morpheus.DoxIndex(Fixture.ConnectionString).AddAsync(new DoxIndex { Id = Guid.NewGuid(), DoxId = InDescription.Id, Value = Text + "3" });

            // The upper-case query checks that matching ignores case. InFile matches through its
            // file bytes and InDescription through its description, while "none" matches nothing.
            Assert.Equal(new[] { InFile.Id, InDescription.Id }, (await Proxy.SearchFilesFullTextAsync(new List<string> { "none", Text.ToUpperInvariant() })).Select(D => D.Id));
            Assert.Equal(new[] { InDescription.Id }, (await Proxy.SearchFilesGridFullTextAsync(new List<string> { Text + "3" })).Select(D => D.Id));
            // Text plus 2 appears only in a description and in no index value, so the grid search
            // finds nothing.
            Assert.Empty(await Proxy.SearchFilesGridFullTextAsync(new List<string> { Text + "2" }));
        }

        [Fact]
        public async Task UpdateRangeIndexs()
        {
            Dox Dox = new Dox { Id = Guid.NewGuid(), DataFileName = "indexed" };
            DoxIndex DoxIndex = new DoxIndex { Id = Guid.NewGuid(), DoxId = Dox.Id, Value = "first" };
            Assert.True(await Proxy.UpdateRangeIndexsAsync(new DoxsIndexs { Doxs = new List<Dox> { Dox }, DoxIndexs = new List<DoxIndex> { DoxIndex } }));
            DoxIndex.Value = "second";
            // The second call sends no Dox and only the changed index, so the index is replaced by
            // Id while the Dox stays.
            Assert.True(await Proxy.UpdateRangeIndexsAsync(new DoxsIndexs { Doxs = new List<Dox>(), DoxIndexs = new List<DoxIndex> { DoxIndex } }));

            Assert.Equal("indexed", (await Proxy.GetByIdAsync(Dox.Id)).DataFileName);
            Assert.Equal("second", (await new local.morpheus.DoxIndex(Fixture.ConnectionString).GetByIdAsync(DoxIndex.Id)).Value);
        }

        [Fact]
        public async Task EmailFiles()
        {
            Dox Dox = await Proxy.UploadFileAsync(Bytes("mail"), "mail.txt");

            Assert.True(await Proxy.EmailFilesAsync(new DoxEmail { IdDoxs = new List<Guid> { Dox.Id } }));
            // A single unknown Id makes the whole request fail.
            Assert.False(await Proxy.EmailFilesAsync(new DoxEmail { IdDoxs = new List<Guid> { Dox.Id, Guid.NewGuid() } }));
        }
    }
}
