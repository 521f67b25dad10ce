/*
 * Static catalog of ball avatars keyed by avatar id, giving each one a price, a sprite image
 * number and display flags. The key and image_id are separate numbers; avatar 1, for example, uses
 * image 10. Get and GetResourcePath4Stage look entries up by key, returning null or an empty
 * string when the id is absent.
 */
using UnityEngine;
using System.Collections.Generic;

public class AvatarInfo : Singleton<AvatarInfo>
{
	/// <summary>
	/// Positive values are gem costs and none is free. The negative values are distinct markers for
	/// unlocks that are not gem purchases, not amounts.
	/// </summary>
	public enum Price
	{
		none	=   0,
		gem25	=  25,
		gem50	=  50,
		gem100	= 100,
		gem200	= 200,
		gem300	= 300,
		gem400	= 400,
		gem500	= 500,
		facebookLike	= -1,
		twitterFollow	= -2,
		storeJump		= -3,
	}
	public class ItemData
	{
		/// <summary>
		/// Entries that leave a field unset keep these defaults; inheritRot is false only for ids
		/// 10 and 90, and useReverse is true only for 90.
		/// </summary>
		public bool		buyable		 = false;
		public bool 	useReverse	 = false;
		public bool 	inheritRot	 = true;
		public Price 	price		 = Price.gem100;
		public int 		image_id;
		public string	url_Android;
		public string	url_iOS;
		
		/// <summary>
		/// The 00 format pads to two digits: image_id 3 gives Playshop_own_03, while 31 stays
		/// Playshop_own_31.
		/// </summary>
		public string sprite		{ get{ return string.Format( "Playshop_own_{0:00}", image_id ); } }
		public string sprite4stg	{ get{ return string.Format( "ball_own_{0:00}", image_id ); } }
	}
	
	/// <summary>
	/// Keys are not contiguous; 11, 18 and 19 are absent, and 50-53, 90 and 99 sit apart from the
	/// run of low ids.
	/// </summary>
	public static readonly Dictionary< int, ItemData>	ItemList	= new Dictionary<int, ItemData>
	{
		{ 
			0, new ItemData() { buyable = true,  image_id = 0,  price = Price.none }
		},
		{ 
			10, new ItemData() { buyable = true,  image_id = 11, inheritRot = false, price = Price.facebookLike }
		},
		{ 
			90, new ItemData() { 
				buyable = true,	image_id = 31, inheritRot = false, useReverse = true, price = Price.storeJump,
				url_Android	= "https://store.example/android/sample-app",
				url_iOS		= "https://store.example/ios/sample-app"
			}
		},
		
		{ 1, new ItemData() { buyable = true,  image_id = 10, price = Price.gem25  } },
		{ 2, new ItemData() { buyable = true,  image_id = 1,  price = Price.gem50  } },
		{ 3, new ItemData() { buyable = true,  image_id = 2,  price = Price.gem50  } },
		{ 99, new ItemData() { buyable = true,  image_id = 20,  price = Price.gem50  } },
		
		{ 12, new ItemData() { buyable = true,  image_id = 13, price = Price.gem100 } },
		{ 4, new ItemData() { buyable = true,  image_id = 3,  price = Price.gem100 } },
		{ 5, new ItemData() { buyable = true,  image_id = 4,  price = Price.gem100 } },
		{ 24, new ItemData() { buyable = true,  image_id = 27,  price = Price.gem100 } },
		{ 9, new ItemData() { buyable = true,  image_id = 9,  price = Price.gem100 } },
		{ 26, new ItemData() { buyable = true,  image_id = 29,  price = Price.gem100 } },
		{ 8, new ItemData() { buyable = true,  image_id = 8,  price = Price.gem100 } },
		{ 14, new ItemData() { buyable = true,  image_id = 16, price = Price.gem100 } },
		{ 15, new ItemData() { buyable = true,  image_id = 17, price = Price.gem100 } },
		{ 13, new ItemData() { buyable = true,  image_id = 14, price = Price.gem100 } },
		{ 17, new ItemData() { buyable = true,  image_id = 19, price = Price.gem100 } },
		{ 22, new ItemData() { buyable = true,  image_id = 26, price = Price.gem100 } },
		{ 25, new ItemData() { buyable = true,  image_id = 28, price = Price.gem100 } },
		{ 20, new ItemData() { buyable = true,  image_id = 30, price = Price.gem100 } },
		{ 21, new ItemData() { buyable = true,  image_id = 25, price = Price.gem100 } },
		{ 7, new ItemData() { buyable = true,  image_id = 6,  price = Price.gem100 } },
		
		{ 50, new ItemData() { buyable = true,  image_id = 21, price = Price.gem200 } },
		{ 51, new ItemData() { buyable = true,  image_id = 7,  price = Price.gem200 } },
		{ 52, new ItemData() { buyable = true,  image_id = 15, price = Price.gem200 } },
		{ 6, new ItemData() { buyable = true,  image_id = 5,  price = Price.gem200 } },
		{ 16, new ItemData() { buyable = true,  image_id = 18, price = Price.gem200 } },
		{ 23, new ItemData() { buyable = true,  image_id = 23, price = Price.gem300 } },
		{ 27, new ItemData() { buyable = true,  image_id = 32, price = Price.gem300 } },
		
		{ 53, new ItemData() { buyable = true,  image_id = 22, price = Price.gem500 } },
	};
	
	/// <summary>
	/// An unknown id returns null, so callers must check before reading fields.
	/// </summary>
	public static ItemData Get( int id )
	{
		ItemData	data	= null;
		if( ItemList.TryGetValue( id, out data ) )
		{
			return data;
		}
		return null;
	}
	
	/// <summary>
	/// Id 4 maps to image 3 and gives Stage/Ball/avatar/ball_own_03; an unknown id gives an empty
	/// string.
	/// </summary>
	public static string GetResourcePath4Stage( int id )
	{
		ItemData	data	= null;
		if( ItemList.TryGetValue( id, out data ) )
		{
			return "Stage/Ball/avatar/" + data.sprite4stg;
		}
		return string.Empty;
	}
}
