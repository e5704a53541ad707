/*
 * Holds one player's entry in a score list: names, score, place, flags and optional social data.
 * Names follow SocialData's split rules but tolerate null. Clone deep-copies the social data,
 * Equals compares names, score and social data, and CompareTo orders by descending score.
 */
using System;

public class UserData : ICloneable, IEquatable<UserData>, IComparable<UserData>
{
	public long playerId;
	public string fullName;
	public string firstName;
	public string lastName;
	public int score;
	public int place;
	public bool isUser;
	public bool isChampion;
    public SocialData socialData = null;

	public UserData ()
	{
	}
	public UserData(string name, int score, SocialData socialData, bool isUser = false, bool isChampion = false){
		this.SetName (name);
		this.score = score;
		this.socialData = socialData;
		this.isUser = isUser;
		this.isChampion = isChampion;
	}

	public UserData(string firstName, string lastName, int score, SocialData socialData, bool isUser = false, bool isChampion = false){
		this.firstName = firstName;
		this.lastName = lastName;
		// The names are joined with one space, so an empty lastName leaves a trailing space, e.g.
		// "A ".
		this.fullName = string.Format("{0} {1}", this.firstName, this.lastName);
		this.score = score;
		this.socialData = socialData;
		this.isUser = isUser;
		this.isChampion = isChampion;
	}

	/// <summary>
	/// A null name gives empty first and last names while fullName stays null. Otherwise "A B C"
	/// gives "A" and "B".
	/// </summary>
	public void SetName(string name){
		this.fullName = name;
		if(name != null){
			string[] ary = name.Split(' ');
			if(ary.Length >= 2){
				this.firstName = ary[0];
				this.lastName = ary[1];
			} else {
				this.firstName = name;
				this.lastName = string.Empty;
			}
		} else {
			this.firstName = string.Empty;
			this.lastName = string.Empty;
		}
	}

	#region ICloneable implementation

	/// <summary>
	/// Copies everything except playerId and place, which stay 0 in the copy. socialData is cloned,
	/// not shared, so edits to the copy's social data leave the original alone.
	/// </summary>
	public object Clone ()
	{
		UserData user = new UserData();
		user.fullName = this.fullName;
		user.firstName = this.firstName;
		user.lastName = this.lastName;
		user.score = this.score;
		if(this.socialData != null){
			user.socialData = (SocialData) this.socialData.Clone();
		}
		user.isUser = this.isUser;
		user.isChampion = this.isChampion;
		return user;
	}
	#endregion

	#region IEquatable implementation

	/// <summary>
	/// Ignores playerId, place, isUser and isChampion. Once names and score match, two users
	/// without social data are equal, and two users with social data defer to SocialData.Equals.
	/// </summary>
	public bool Equals (UserData other)
	{
		if(other == null){
			return false;
		}
		if(this.fullName != other.fullName){
			return false;
		}
		if(this.firstName != other.firstName){
			return false;
		}
		if(this.lastName != other.lastName){
			return false;
		}
		if(this.score != other.score){
			return false;
		}
		if(this.socialData == null && other.socialData != null){
			return false;
		}
		if(this.socialData != null && other.socialData == null){
			return false;
		}
		if(this.socialData == null && other.socialData == null){
			return true;
		}
		return this.socialData.Equals(other.socialData);
	}
	#endregion

	#region IComparable implementation
	/// <summary>
	/// Orders by descending score. If this has 10 and other has 30, the result is 20, so this sorts
	/// after other. A null other returns -1, which places this before it.
	/// </summary>
	public int CompareTo (UserData other){
		if(other == null){
			return -1;
		}
		return other.score - this.score;
	}
	#endregion
}
