/*
 * Request shapes for posting a chat message with its text, author gamertag and client nonce, plus
 * attached items that each carry a type code, position and URL.
 */
using System.Collections.Generic;
using System.Net.Http;

public class CreateChatMessageRequest
{
    public string Content { get; set; }
    public List<CreateChatMessageItemRequest> Items { get; set; }
    public string AuthorGamertag { get; set; }
    public string ClientNonce { get; set; }
}
public class CreateChatMessageItemRequest
{
    public short ItemType { get; set; }
    public int Position { get; set; }
    public string Url { get; set; }
}
