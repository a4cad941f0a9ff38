/*
 * Holds a reward's name, quantity and receipt, and ToString joins them into one line.
 */
using System;

namespace PlayHaven
{
	
	public class Reward
	{
		public String receipt;
		public String name;
		public int quantity;
		
		public override string ToString ()
		{
			return String.Concat("name: ", this.name, ", quantity: ", this.quantity, ", receipt: ", this.receipt);
		}
	}

}
