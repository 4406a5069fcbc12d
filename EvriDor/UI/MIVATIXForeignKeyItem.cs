/*
 * Plain data holder pairing a parent key with a child key, plus an OnlyForCreation flag.
 */
using System;

namespace EvriDor.UI
{
	public class MIVATIXForeignKeyItem
	{
		public String ParentKey {get; set;}
		public String ChildKey {get; set;}
		public Boolean OnlyForCreation{get; set;}

		public MIVATIXForeignKeyItem ()
		{
		}
	}
}
