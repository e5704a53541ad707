/*
 * Post kinds and the callback that hands back a loaded avatar texture with its metadata.
 */
using UnityEngine;

namespace SocialNetwork
{
	///Тип поста на фейсбуке
	public enum PostingType: int
	{
		CompleteLevel = 0x00,
		NewIsland = 0x01,
		ShareForFriends = 0x02
	}

	public delegate void AvatarLoadCallback(Texture avatar, object metadata);
}
