/*
 * Groups the piece views of one element and starts them together. Both Play overloads call Move on
 * every non-null piece with a zero start position, and one overload also passes a force. isBusy
 * reports whether any piece is still moving.
 */
using UnityEngine;

public class GameElementPieceContainer : MonoBehaviour
{
	#region Cached

	private GameObject _cachedGameObject;

	public GameObject cachedGameObject
	{
		get
		{
			// Looks up the GameObject once, on first access, and reuses it afterwards.
			if (_cachedGameObject == null)
			{
				_cachedGameObject = gameObject;
			}
			return _cachedGameObject;
		}
	}

	private Transform _cachedTransform;

	public Transform cachedTransform
	{
		get
		{
			if (_cachedTransform == null)
			{
				_cachedTransform = transform;
			}
			return _cachedTransform;
		}
	}

	#endregion

	public GameElementPieceViewController[] gameElementPieces;

	public GameObject masterObject;

	public bool isBusy
	{
		get
		{
			// Null slots are skipped, so an array of only nulls reports not busy.
			for (int i = 0; i < gameElementPieces.Length; i++)
			{
				if (gameElementPieces[i] != null)
				{
					if (gameElementPieces[i].isBusy)
					{
						return true;
					}
				}
			}
			return false;
		}
	}

	public void Play(float time)
	{
		for (int i = 0; i < gameElementPieces.Length; i++)
		{
			if (gameElementPieces[i] == null)
			{
				continue;
			}
			gameElementPieces[i].Move(time, Vector3.zero);
		}
	}

	public void Play(float time, Vector3 force)
	{
		for (int i = 0; i < gameElementPieces.Length; i++)
		{
			if (gameElementPieces[i] == null)
			{
				continue;
			}
			// Every piece gets the same force, so they all drift in one direction while each flies
			// toward its own random point.
			gameElementPieces[i].Move(time, Vector3.zero, force);
		}
	}
}
