using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace com.galnotia.sw.client.proxy.standard.local.morpheus
{
    using morpheus = com.galnotia.sw.model.local.morpheus;

    /// <summary>
    /// Proxy for Dox records. Every method builds its route from AppUrl plus a fixed segment, and
    /// any exception becomes null or false, so callers must treat null or false as a failure of any
    /// kind.
    /// </summary>
    public class Dox: BaseProxy<morpheus.Dox>
    {
        public Dox(string ConnectionString) : base(ConnectionString) { }

        /// <summary>
        /// Fixed route prefix for every Dox request below. Changing it moves all of them at once.
        /// </summary>
        public override string AppUrl { get { return "/sw/local/morpheus/dox"; } }

        #region Upload Files
        /// <summary>
        /// This async. method/function Do a Upload of a byte array abstracted from a file.
        /// This endpoint ('Upload') will upload the file in the repository indicated.
        /// Need also, in a optional way, the Dox object with the 'DataFileDescription' field data.
        /// At the end will return a db record of the upload dox.
        /// </summary>
        /// <param name="Data">Byte array di file</param>
        /// <param name="DataFileName">file name dei file da file processare</param>
        /// <param name="DoxInput">object morpheus.DoxInput con il campo di 'DataFileDescription', che sara' la descrizione del file caricato, vedi dettagli su classe 'DoxInput'.</param>
        /// <returns>Return a serialize byte array of the Dox object</returns>
        /// <example> 
        /// Chiamando questa async. method, con i parametri indicati, viene caricato nel repository il 'byte array' del file e creato un record nella tabella 'local.morpheus.dox' del database.
        /// Il record generato sara' associato alla repository del contesto indicato nella rotta. 
        /// Il campo 'DataFileName' e' obbligatorio.
        /// Il campo 'DoxInput' non e' obbligatorio.
        /// In 'DoxInput' troviamo il campo 'DataFileDescription', dove sara' indicato la descrizione del file caricato e servira' anche in fase di ricerca. 
        /// In caso non venga fornito l'input verra' presa la descrizione dal campo 'DataFileName'.
        /// In 'DoxInput' troviamo anche il campo 'ConvertDataFileInPdf', che se passiamo il valore 'true' convertira' il file originale in pdf, creando questo file nel repository come preview.
        /// </example>
        public async Task<morpheus.Dox> UploadFileAsync(byte[] Data, string DataFileName
                                                              , morpheus.DoxInput DoxInput = null)
        {
        try
        {
            // With the AppUrl above this gives "/sw/local/morpheus/dox/upload/file".
            string Url = String.Format("{0}/upload/file"
                                        , this.AppUrl);

            #region Do Http Post
            // A null DoxInput is sent with no named part. Otherwise it travels under the name
            // "DoxInput", and the receiving side has to read it under that same name.
            if ((DoxInput == null)) { // without DoxInput
            return await Server.DoHttpPostFileAsync<morpheus.Dox>(Url, Data, DataFileName
                                                                      , null); }
            else { // with morpheus.DoxInput
            return await Server.DoHttpPostFileAsync<morpheus.Dox>(Url, Data, DataFileName
                                                                      , DoxInput
                                                                      , "DoxInput"); }
            #endregion
        }
        catch (Exception)
        {
            // Network, serialization and server errors all end here, so a null result does not
            // tell the caller which one happened.
            return null;
        }
        finally { }
        }

        /// <summary>
        /// This async. method/function Do a Update of a byte array abstracted from a file.
        /// This endpoint ('Update') will update the file in the repository with the new file indicated.
        /// </summary>
        /// <param name="Data">Byte array di file</param>
        /// <param name="DataFileName">file name dei file da file processare</param>
        /// <param name="DoxId">Id del 'morpheus.Dox', vedi dettagli su classe 'Dox', dove troviamo il campo 'Id'</param>
        /// <returns>Return a boolean.</returns>
        /// <example> 
        /// Chiamando questa async. method, con i parametri indicati, viene aggiornato nel repository il 'byte array' del file con il nuovo file caricato.
        /// Il 'DoxId' deve corrisponde al campo 'Id' di un record del tipo 'morpheus.Dox'presente nella tabella 'local.morpheus.dox'
        /// Il campo 'DataFileName' e' obbligatorio.
        /// </example>
        public async Task<bool> UpdateFileAsync(byte[] Data, string DataFileName
                                                           , Guid DoxId)
        {
        try
        {
            // The Guid is written in its default hyphenated 36-character form, for example
            // ".../dox/update/file/" followed by the 8-4-4-4-12 id.
            string Url = String.Format("{0}/update/file/{1}"
                                       , this.AppUrl
                                       , DoxId);
            // Do Http Post
            return await Server.DoHttpPostFileBooleanAsync(Url, Data, DataFileName
                                                                      , null);
        }
        catch (Exception)
        {
            // False covers both a refused update and an exception on the way.
            return false;
        }
        finally { }
        }
        #endregion

        #region Get Methods
        /// <summary>
        /// Recupera i/il metadato/Doc.Doc indicato, e genera un utility ViewGrid per le grid.
        /// </summary>
        /// <param name="DirectoryId">L'Id indicato del Directory</param>
        /// <returns>Return a serialize object of DoxViewGrid.</returns>
        /// <example> 
        /// Puoi passare l'Id del direttorio 'Directory' al quale e' connesso il documento 'Dox' indicato per 
        /// trovare il documento indicato. Il risultato sara' generato in maniera tale da poter
        /// poter inserite nella grid, grazie ai campi della tipo di documento già indicizzati.
        /// </example>
        public async Task<morpheus.DoxViewGrid> GetGridByDirectoryIdAsync(Guid DirectoryId)
        {
        try
        {
            // Route is ".../dox/get/grid/{DirectoryId}". It is keyed by a Directory id, not a Dox
            // id.
            string Url = String.Format("{0}/get/grid/{1}"
                                        , this.AppUrl
                                        , DirectoryId);
            // Do Http Get
            return await Server.DoHttpGetAsync<morpheus.DoxViewGrid>(Url, false);
        }
        catch (Exception)
        {
            // Null is returned both for a failed call and for any exception.
            return null;
        }
        finally { }
        }

        /// <summary>
        /// Recupera il file orginale, intesa l'ultima versione del file presente nel repository, del metadato/Doc.Doc indicato, tramite
        /// il GUID del metadato/Doc.Doc e il il GUID del suo file. Il risultato e' generato in maniera tale da poter
        /// visualizzare correttamente il file che nella grid. Puoi indicare l'estensione che vuoi, anche query string, quando visualizzi il file.
        /// </summary>
        /// <param name="DoxId">L'Id del documento Dox</param>
        /// <returns>Return a serialize object of DoxFile.</returns>
        /// <example> 
        /// Puoi passare l'Id 'Dox' al quale e' connesso il file da visualizzare per
        /// trovare il file indicato. Il risultato sara' generato in maniera tale da poter
        /// visualizzare correttamente il file.
        /// </example>
        public async Task<morpheus.DoxFile> GetFileOriginalByDoxIdAsync(Guid DoxId)
        {
        try
        {
            // The three file getters differ only in the segment: "original", "preview/pdf" and
            // "preview64/pdf". All of them return DoxFile.
            string Url = String.Format("{0}/get/file/original/{1}"
                                        , this.AppUrl
                                        , DoxId);
            // Do Http Get
            return await Server.DoHttpGetAsync<morpheus.DoxFile>(Url, false);
        }
        catch (Exception)
        {
            return null;
        }
        finally { }
        }

        /// <summary>
        /// Recupera il file Preview del file orginale sotto forma di 'PDF', intesa il file preview del file originale presente nel repository, 
        /// del metadato/Doc.Doc indicato, tramite
        /// il GUID del metadato/Doc.Doc e il il GUID del suo file. Il risultato e' generato in maniera tale da poter
        /// visualizzare correttamente il file che nella grid. Puoi indicare l'estensione 'PDF' quando lo visualizzi.
        /// Se il file originale non e' gia' presente la sua preview viene creata al momento.
        /// </summary>
        /// <param name="DoxId">L'Id del documento Dox</param>
        /// <returns>Return a serialize object of DoxFile.</returns>
        /// <example> 
        /// Puoi passare l'Id 'Dox' al quale e' connesso il file da visualizzare per
        /// trovare il file indicato. Il risultato sara' generato in maniera tale da poter
        /// visualizzare correttamente il file.
        /// </example>
        public async Task<morpheus.DoxFile> GetFilePreviewPdfByDoxIdAsync(Guid DoxId)
        {
        try
        {
            // The route uses "preview/pdf", distinct from the "preview64/pdf" route below.
            string Url = String.Format("{0}/get/file/preview/pdf/{1}"
                                        , this.AppUrl
                                        , DoxId);
            // Do Http Get
            return await Server.DoHttpGetAsync<morpheus.DoxFile>(Url, false);
        }
        catch (Exception)
        {
            return null;
        }
        finally { }
        }

        /// <summary>
        /// Recupera il file Preview 64 sotto forma di 'PDF' del file orginale, intesa il file preview del file originale presente nel repository, 
        /// del metadato/Doc.Doc indicato, tramite
        /// il GUID del metadato/Doc.Doc e il il GUID del suo file. Il risultato e' generato in maniera tale da poter
        /// visualizzare correttamente il file che nella grid. Puoi indicare l'estensione 'PDF' quando lo visualizzi.
        /// Se il file originale non e' gia' presente la sua preview viene creata al momento.
        /// </summary>
        /// <param name="DoxId">L'Id del documento Dox</param>
        /// <returns>Return a serialize object of DoxFile.</returns>
        /// <example> 
        /// Puoi passare l'Id 'Dox' al quale e' connesso il file da visualizzare per
        /// trovare il file indicato. Il risultato sara' generato in maniera tale da poter
        /// visualizzare correttamente il file.
        /// </example>
        public async Task<morpheus.DoxFile> GetFilePreview64PdfByDoxIdAsync(Guid DoxId)
        {
        try
        {
            // The route uses "preview64/pdf", distinct from the "preview/pdf" route above.
            string Url = String.Format("{0}/get/file/preview64/pdf/{1}"
                                        , this.AppUrl
                                        , DoxId);
            // Do Http Get
            return await Server.DoHttpGetAsync<morpheus.DoxFile>(Url, false);
        }
        catch (Exception)
        {
            return null;
        }
        finally { }
        }
        #endregion

        #region Search Dox Methods
        /// <summary>
        /// Effettua una ricerca di uno o piu' documenti, sulla base delle 'FullTexts'
        /// </summary>
        /// <param name="FullTexts">Una o piu' stringhe alla ricerca del testo del documento indicato</param>
        /// <returns>Return a serialize object of List<Dox>.</returns>
        /// <example> 
        /// Puoi passare una o piu' stringhe con 'FullTexts', per
        /// trovare un metadato/Doc.Doc indicato al proprio interno,
        /// cercando in base alla chiave 'FullTexts' del tipo di documento indicato.
        /// </example>
        public async Task<List<morpheus.Dox>> SearchFilesFullTextAsync(List<string> FullTexts)
        {
        try
        {
            // FullTexts is posted as the request body with no check here for null or empty lists.
            string Url = String.Format("{0}/search/files/fulltexts"
                                        , this.AppUrl);
            // Do Http Post
            return await Server.DoHttpPostGenericAsync<List<morpheus.Dox>>(Url, FullTexts, false);
        }
        catch (Exception)
        {
            return null;
        }
        finally { }
        }

        /// <summary>
        /// Effettua una ricerca di uno o piu' documenti, sulla base delle 'FullTexts', in base agli indici settati sulla 'chiave di ricerca' del documento indicato.
        /// </summary>
        /// <param name="FullTexts">Una o piu' stringhe alla ricerca del testo del documento indicato</param>
        /// <returns>Return a serialize object of List<Dox>.</returns>
        /// <example> 
        /// Puoi passare una o piu' stringhe con 'FullTexts', per
        /// trovare un metadato/Doc.Doc indicato al proprio interno,
        /// cercando in base alla chiave 'FullTexts' del tipo di documento indicato.
        /// </example>
        public async Task<List<morpheus.Dox>> SearchFilesGridFullTextAsync(List<string> FullTexts)
        {
        try
        {
            // Differs from the plain search only by the "/grid" segment. The result type is still
            // List<Dox>, not DoxViewGrid.
            string Url = String.Format("{0}/search/files/grid/fulltexts"
                                        , this.AppUrl);
            // Do Http Post
            return await Server.DoHttpPostGenericAsync<List<morpheus.Dox>>(Url, FullTexts, false);
        }
        catch (Exception)
        {
            return null;
        }
        finally { }
        }
        #endregion

        #region Other Methods
        /// <summary>
        /// Aggiorna un documento, sulla base del tipo di documento
        /// </summary>
        /// <param name="DoxsIndexs">Un oggetto DoxsIndexs che contiene la Lista dei Dox e la lista dei DoxsIndex per effettuare l'aggiornamento richiesto</param>
        /// <returns>Return a serialize boolean</returns>
        public async Task<bool> UpdateRangeIndexsAsync(morpheus.DoxsIndexs DoxsIndexs)
        {
        try
        {
            // The whole DoxsIndexs object is posted in one request, so one false result covers the
            // entire batch.
            string Url = String.Format("{0}/update/range/indexs"
                                        , this.AppUrl);
            // Do Http Post
            return await Server.DoHttpPostBooleanAsync(Url, DoxsIndexs, false);
        }
        catch (Exception)
        {
            return false;
        }
        finally { }
        }

        /// <summary>
        /// Invia per email i documenti indice passati in DoxEmail
        /// </summary>
        /// <param name="DoxEmail">Un oggetto DoxEmail che contiene la Lista dei IdDox per effettuare l'email dei file indicati</param>
        /// <returns>Return a serialize boolean</returns>
        public async Task<bool> EmailFilesAsync(morpheus.DoxEmail DoxEmail)
        {
        try
        {
            // DoxEmail is posted as is. False means either the server refused the request or an
            // exception occurred.
            string Url = String.Format("{0}/email/files"
                                        , this.AppUrl);
            // Do Http Post
            return await Server.DoHttpPostBooleanAsync(Url, DoxEmail, false);
        }
        catch (Exception)
        {
            return false;
        }
        finally { }
        }
        #endregion
    }
}
