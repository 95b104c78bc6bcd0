/*
 * Fetches a note index or a single note over HTTP through one shared WebClient, and routes each
 * finished download by the action string passed as its user state. refreshIndex and refreshNote
 * only start requests. The results arrive later in webClient_OpenReadCompleted, which picks the
 * JSON serializer that matches the action. A note download also writes, reads and lists files in a
 * notes folder in isolated storage. NoteIndex is the data contract for the index response.
 */
using System;
using System.Net;
using System.IO;
using System.Security.Cryptography;
using System.Windows;
using System.Windows.Documents;
using System.Resources;
using System.IO.IsolatedStorage;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace MetroNote
{
    public class Network
    {
	// Simplenote API 2
	private const string loginAction = "login";
	private const string indexAction = "index";
	private const string getNoteAction = "GetNote";
	/// <summary>
	/// One client carries every request, so both completion handlers are shared. WebClient allows
	/// only one pending operation, so a refresh must wait until the previous request completes;
	/// otherwise the second call throws.
	/// </summary>
	private WebClient webClient;
	private string baseUri = "https://simple-note.appspot.com/";
	private string token = "YOUR_AUTH_TOKEN";
	private string email = "user@mail.example";
	/// <summary>
	/// The serializers are built once and reused for every response. Each one maps JSON to its type
	/// by member name.
	/// </summary>
	private DataContractJsonSerializer noteIndexSerializer = new DataContractJsonSerializer(typeof(NoteIndex));
	private DataContractJsonSerializer noteSerializer = new DataContractJsonSerializer(typeof(Note));


	    
	    /// <summary>
	    /// The handlers are attached once, here. Attaching them again would run each handler twice
	    /// for every completion.
	    /// </summary>
	    public Network() {
		    
		webClient = new WebClient();
		webClient.Headers["User-Agent"] = "GingerNote/0.1";
		webClient.BaseAddress = baseUri;
		webClient.OpenReadCompleted += new OpenReadCompletedEventHandler(webClient_OpenReadCompleted);
		webClient.OpenWriteCompleted += new OpenWriteCompletedEventHandler(webClient_OpenWriteCompleted);

	    }
	    
	    public void refreshIndex() {
		// Every request sends the token and email as query parameters. The length parameter is
		// fixed at 10.
		Uri indexURI = new Uri(baseUri + "api2/index?length=10&auth=" + token + "&email=" + email);
		webClient.OpenReadAsync(indexURI, indexAction);
		
	    }
	    
	    public void refreshNote(string key) {
		// The key is joined into the path without escaping, so it must already be valid as a URI
		// path segment.
		Uri noteURI = new Uri(baseUri + "api2/data/" + key + "?auth=" + token + "&email=" + email);
		webClient.OpenReadAsync(noteURI, getNoteAction);
		
	    }
	    
	    /// <summary>
	    /// A null collection prints nothing. Only cookie names are written, and every value is
	    /// masked.
	    /// </summary>
	    private void printCookies(CookieCollection cookieCollection)
	    {
	        if (cookieCollection != null)
	        {
	            foreach (Cookie cookie in cookieCollection)
	            {
	                Console.WriteLine("Cookie:");
	                Console.WriteLine("{0} = {1}", cookie.Name, "***");
	            }
	        }
	    }
	 
	    #region Asynchronous OpenWriteAsync
	    /// <summary>
	    /// Handles a completed upload
	    /// </summary>
	    private void webClient_OpenWriteCompleted(object sender, OpenWriteCompletedEventArgs e)
	    {
	        // A failed upload is ignored. On success the response body is read to its end and
	        // discarded.
	        if (e.Error == null) {
        	    Stream stream = e.Result;
	            if (stream.CanRead)
	            {
	                stream.Position = 0;
	                using (StreamReader reader = new StreamReader(stream))
	                {
	                    reader.ReadToEnd();
	                
	                }
	            }
	        }
	    }            
	 
	    #endregion
	 
	   
	    #region Async Open Read
	    /// <summary>
	    /// Handles a completed download.
	    /// </summary>
	    private void webClient_OpenReadCompleted(object sender, OpenReadCompletedEventArgs e)
	    {	
		// UserState holds the action constant that the request passed, so comparing the strings
		// routes the response.
		string action = (string) e.UserState;
	        if (e.Error == null) {
        	    Stream stream = e.Result;
	            if (stream.CanRead)
	            {
			if (action == indexAction) {
				    noteIndexSerializer.ReadObject(stream);

			} else if (action == getNoteAction) {
				 noteSerializer.ReadObject(stream);

				IsolatedStorageFile fileStore = IsolatedStorageFile.GetUserStoreForApplication();
				 using (var fileStream = new IsolatedStorageFileStream("notes\\myfile.txt", FileMode.Create, fileStore))
				 {
		                     using (StreamWriter writer = new StreamWriter(fileStream))
        	            		{
						stream.Position = 0;
		                    		writer.WriteLine("foo");
               	     			}
				}

				 using (var fileStream = new IsolatedStorageFileStream("notes\\myfile.txt", FileMode.Open, fileStore))
				 {
		                     using (StreamReader reader = new StreamReader(fileStream))
        	            		{
		                    		reader.ReadLine();
               	     			}
				}

				// GetFileNames returns names without the folder, so the folder prefix is added
				// back when each file is reopened.
				string[] filenames = fileStore.GetFileNames("notes\\*");
				int found = 0;
				foreach (var fileName in filenames) 
				{
				    try {
					using (var fileStream = new IsolatedStorageFileStream("notes" + "\\" + fileName, FileMode.Open, fileStore))
					 {

			                    using (StreamReader reader = new StreamReader(fileStream))
	        	            		{
			                    		reader.ReadLine(); 
							found++;
					}
				     }
				} catch (IOException) { }
					
				}
			}  

		}
	        }
	    }
	    #endregion
	
    }

    /// <summary>
    /// DataMember gives no Name, so the property names must match the JSON keys exactly. count,
    /// data and mark are filled from the index response.
    /// </summary>
    [DataContract]
    public class NoteIndex {
	    [DataMember]
        public int count { get; set; }
	    [DataMember]
        public List<NoteSimpleReceive> data { get; set; }
	    [DataMember]
        public string mark { get; set; }
    }


}
