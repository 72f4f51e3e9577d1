/*
 * Progress report for a server being created; its lowercase properties are init-only, so they are
 * set only while the object is built.
 */
using System;

namespace LandaBex.Domain
{
    public sealed class ServerCreationStatusDto
    {
        public Guid serverId { get; init; }
        public string status { get; init; }
        public string message { get; init; } = string.Empty;
        public DateTime updatedAt { get; init; }
    }
}
