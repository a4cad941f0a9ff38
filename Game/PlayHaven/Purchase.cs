/*
 * Holds a purchase's product identifier, quantity and receipt, and ToString joins all three into
 * one readable line.
 */
using System;

namespace PlayHaven
{
	
	public class Purchase
	{
		public String productIdentifier;
		public int quantity;
		public String receipt;
		
		override public String ToString ()
		{
			return String.Concat(
			    "productIdentifier: ", this.productIdentifier, 
			    ", quantity: ", this.quantity, 
				", receipt: ", this.receipt);
		}
	}

}
