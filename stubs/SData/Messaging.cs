// Stand-in for the accounts package's SData client library: the verb of a request.
namespace Sage.Integration.Messaging.Model
{
    public enum RequestVerb
    {
        POST
    }
}
