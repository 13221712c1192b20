/*
 * Sends note-processor data to the remote service as JSON and reads back a list of
 * NoteProcessorValue. Both public methods build a URL from the base client's address and API
 * version. They then share Post, which serializes the collection into the request body, and
 * GetListAsync, which sends the request and deserializes the reply.
 */
using cyviRix.Framework.Context;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using AppService.Core.Models.AddIn;

namespace cyviRix.FrameworkBO.WebServices.RestClients.Dralano
{
public class AddInNoteProcessorRepository : DralanoRepositoryBase
{
    public AddInNoteProcessorRepository(ClientRuntimeContext crt)
        : base(crt)
    {
    }

    public async Task<List<NoteProcessorValue>> GetNoteProcessorInputKeys(List<Guid> fromList)
    {
        // The base constructor ensures BaseAddress ends with "/", so this yields a URL such as
        // ".../api/v1/addin/noteprocessor/listeners".
        var url = string.Format("{0}api/{1}/addin/noteprocessor/listeners", httpClient.BaseAddress, ServerApiVersion);
        var value = await Post(url, fromList);
        return value;
    }

    public async Task<List<NoteProcessorValue>> PostNoteProcessor(List<NoteProcessorValue> list)
    {
        var url = string.Format("{0}api/{1}/addin/noteprocessor", httpClient.BaseAddress, ServerApiVersion);
        var value = await Post(url, list);
        return value;
    }

    private async Task<List<NoteProcessorValue>> Post<T>(string url, IReadOnlyCollection<T> parameters)
    {
        var request = new HttpRequestMessage(HttpMethod.Post, url)
            {
                Content = new StringContent(JsonConvert.SerializeObject(parameters), Encoding.UTF8, "application/json")
            };

        // The result type is always NoteProcessorValue, whatever T is for the posted collection.
        var value = await GetListAsync<NoteProcessorValue>(request);
        return value;
    }

    private async Task<List<T>> GetListAsync<T>(HttpRequestMessage request)
    {
        var response = await httpClient.SendAsync(request);
        if (!response.IsSuccessStatusCode)
        {
            // A non-success status returns null instead of throwing, so callers must check for
            // null as well as for an empty list.
            return null;
        }
        var contentValue = await response.Content.ReadAsStringAsync();
        return JsonConvert.DeserializeObject<List<T>>(contentValue);
    }
}
}
