/*
 * Per-item socket settings for attaching head gear. There is one element per character person,
 * holding a default offset, bone name, replacement hairstyle and hair mask, plus overrides for
 * specific hair ids. Each lookup finds the element for a person, then the override for the current
 * hair id, and uses the element's defaults when there is no override. adjHeadGearObj applies the
 * chosen offsets to the head gear transform and returns the bone name to attach it to.
 */
using System.Collections.Generic;
using UnityEngine;

public class dbSocket : ScriptableObject 
{
	public int ItemID;
	public List<dbSocketElement> SocketData= new List<dbSocketElement>();

	/// <summary>
	/// List.Find returns the first matching element, or null when no element has this person.
	/// </summary>
	public dbSocketElement find_Person(DataBaseCharacter.persons person)
	{
		return	this.SocketData.Find(sce => sce.char_Person == person);
	}

	public dbSocketElement.customData findCustomData(dbSocketElement socket, int HairID)
	{
		return socket.findCustomData(HairID);
	}


	/// <summary>
	/// Returns -1 when no element exists for the person. Otherwise it returns the override's
	/// ReplaceHair for this hair id, or, with no override, the element's CustomHairstyle, which
	/// also defaults to -1.
	/// </summary>
	public int checkReplaceHair(DataBaseCharacter.persons person , int currentHairID)
	{
		dbSocketElement element = this.find_Person (person);
		if (element == null)
			return -1;
		else
		{
			dbSocketElement.customData cd  =element.findCustomData (currentHairID);
			if(cd == null)
				return element.CustomHairstyle;
			else{
				return cd.ReplaceHair;
			}
		}
	}
}
    [System.Serializable]
    public class dbSocketElement
    {
        public DataBaseCharacter.persons char_Person;
		public Vector3 offsetPosition = Vector3.zero;
		public Vector3 offsetRotation = Vector3.zero;
		public Vector3 offsetScale = Vector3.one;

		public string BoneName = "B_Head";
		public int  CustomHairstyle = -1;
		public rgbMask hairMasking = new rgbMask();

		public List<customData> CustomData = new List<customData>();


		public dbSocketElement(DataBaseCharacter.persons char_Person)
		{
			this.char_Person = char_Person;
		}




		public customData findCustomData(int HairID )
		{
			return this.CustomData.Find(c => c.HairID == HairID);
		}
		/// <summary>
		/// Returns -1 when no override has this hair id.
		/// </summary>
		public int findCustomDataIndex(int HairID)
		{
			return this.CustomData.FindIndex(c => c.HairID == HairID);
		}
		/// <summary>
		/// Uses the same fallback as dbSocket.checkReplaceHair, but on an element that has already
		/// been found.
		/// </summary>
		public int checkReplaceHair(DataBaseCharacter.persons person , int currentHairID)
		{
			customData cd = findCustomData (currentHairID);
			if(cd == null)
				return CustomHairstyle;
			else
				return cd.ReplaceHair;
		}

		public rgbMask  getHairMaking(DataBaseCharacter.persons person , int currentHairID)
		{
			customData cd = findCustomData (currentHairID);
			if(cd == null)
				return hairMasking;
			else
				return cd.hairMasking;
		}
		
		/// <summary>
		/// Sets local position, Euler rotation and scale from the override for this hair id, or
		/// from the element defaults if there is none, and returns the matching bone name. Only the
		/// transform changes; the reference is never reassigned.
		/// </summary>
		public string adjHeadGearObj(ref GameObject HeadGear, int currentHairID)
        {
            customData _customData = findCustomData(currentHairID);

            if (_customData == null)
            {
				HeadGear.transform.localPosition = offsetPosition;
                HeadGear.transform.localEulerAngles = offsetRotation;
                HeadGear.transform.localScale = offsetScale;

                return this.BoneName;
            }
            else
            {
				HeadGear.transform.localPosition = _customData.offsetPosition;
                HeadGear.transform.localEulerAngles = _customData.offsetRotation;
                HeadGear.transform.localScale = _customData.offsetScale;

                return _customData.BoneName;
            }
        }

		/// <summary>
		/// customData for each special hair style
		/// </summary>
		[System.Serializable]
		public class customData
		{
			public int HairID ;
			public Vector3 offsetPosition = Vector3.zero;
			public Vector3 offsetRotation = Vector3.zero;
			public Vector3 offsetScale = Vector3.one;
			public string BoneName = "B_Head";
			public int  ReplaceHair = -1;
			public rgbMask hairMasking = new rgbMask();
			public customData(int HairID)
			{
				this.HairID = HairID;
			}
			/// <summary>
			/// Copies the element's current defaults into a new override, using CustomHairstyle as
			/// ReplaceHair. hairMasking is left as a new mask with all channels false.
			/// </summary>
			public customData(int HairID ,dbSocketElement defualtData )
			{
				this.HairID = HairID;
				this.offsetPosition = defualtData.offsetPosition ;
				this.offsetRotation  = defualtData.offsetRotation ;
				this.offsetScale = defualtData.offsetScale ;
				this.ReplaceHair = defualtData.CustomHairstyle ;
				this.BoneName = defualtData.BoneName ;
			}
		}

		[System.Serializable]
		public class rgbMask
		{
			public bool r ;
			public bool g ;
			public bool b ;
			public rgbMask()
			{
				this.r = false;
				this.g = false;
				this.b = false;
			}
			public rgbMask(bool r , bool g , bool b)
			{
				this.r = r;
				this.g = g;
				this.b = b;
			}
		}
    }
