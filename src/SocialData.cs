/*
 * Describes one social-network user: network ID and type, names, avatar URL and a friend flag. The
 * SetName overloads keep the full, first and last names in step. CopyFrom, Clone and Equals each
 * cover a different set of fields, so adding a field may need changes in all three.
 */
using System;

public class SocialData : ICloneable, IEquatable<SocialData> {
	public string userNetworkID;
	public SocialNetworkType networkType;
	public string fullName;
	public string firstName;
	public string lastName;
	public string avatarUrl;
	public bool isFriend;


	public SocialData(){}

	/// <summary>
	/// Sets only ID and type. The name constructor chains to it and then assigns both again.
	/// </summary>
	private SocialData(string userNetworkID, SocialNetworkType networkType){
		this.userNetworkID = userNetworkID;
		this.networkType = networkType;
	}
	public SocialData(string userNetworkID, SocialNetworkType networkType,string firstName,string lastName){
		this.userNetworkID = userNetworkID;
		this.networkType = networkType;
		SetName(firstName, lastName);
	}

	/// <summary>
	/// The name must not be null, because SetName calls Split on it unchecked.
	/// </summary>
	public  SocialData(string userNetworkID, SocialNetworkType networkType, string name):this(userNetworkID, networkType){
		this.userNetworkID = userNetworkID;
		this.networkType = networkType;
		SetName(name);
	}

	public void SetName(string fullName){
		this.fullName = fullName;
		// Only the first two space-separated parts are kept. "A B C" gives firstName "A" and
		// lastName "B", while "A" gives "A" and an empty lastName.
		string[] ary = fullName.Split(' ');
		if(ary.Length >= 2){
			this.firstName = ary[0];
			this.lastName = ary[1];
		} else {
			this.firstName = fullName;
			this.lastName = string.Empty;
		}
	}

	public void SetName(string firstName, string lastName){
		this.firstName = firstName;
		this.lastName = lastName;
		this.fullName = string.Format("{0} {1}",this.firstName,this.lastName);
	}

	/// <summary>
	/// Copies identity and names into this existing instance and leaves avatarUrl and isFriend
	/// untouched. Null input does nothing.
	/// </summary>
	public void CopyFrom(SocialData other){
		if(other == null){
			return;
		}
		this.userNetworkID = other.userNetworkID;
		this.networkType = other.networkType;
		this.firstName = other.firstName;
		this.lastName = other.lastName;
		this.fullName = other.fullName;
	}

	#region ICloneable implementation

	public object Clone ()
	{
		// Uses the four-argument constructor, so fullName is rebuilt rather than copied. A source
		// with fullName "A B C" clones to "A B".
		SocialData d = new SocialData (this.userNetworkID, this.networkType, this.firstName, this.lastName);
		d.avatarUrl = this.avatarUrl;
		d.isFriend = this.isFriend;
		return d;
	}
	#endregion

	#region IEquatable implementation

	/// <summary>
	/// Ignores fullName, avatarUrl and isFriend. Equals(object) and GetHashCode are not overridden,
	/// so hash sets of SocialData compare by reference.
	/// </summary>
	public bool Equals(SocialData other){
		if(other == null){
			return false;
		}
		if(this.firstName != other.firstName){
			return false;
		}
		
		if(this.lastName != other.lastName){
			return false;
		}

		if(this.userNetworkID != other.userNetworkID){
			return false;
		}
		
		if(this.networkType != other.networkType){
			return false;
		}
		return true;
	}
	#endregion
}
