/*
 * Immutable record of one user in a channel, with their mute, deafen and streaming flags.
 */
namespace WinIU3_Dalletro_Launcher.Domain.Entities;

public record DiscordUserInChannelDto(
	ulong Id,
	string DisplayName,
	string AvatarUrl,
	bool SelfMuted,
	bool SelfDeafened,
	bool ServerMuted,
	bool ServerDeafened,
	bool IsStreaming
);
