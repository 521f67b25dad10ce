/*
 * Builds the JSON object that describes a member for the registration and login events. The fluent
 * Builder collects the values, and Build hands the builder to the private constructor, which
 * writes them under short keys. Enums are written as their integer values, and the strings default
 * to empty.
 */
using Nex8Tracking.Internal.Serialize;


namespace Nex8Tracking{
	public sealed class Member : JsonObject {

		private Member(Builder builder) {
			// Sex is always written. If SetSex was never called, the field holds the enum default,
			// so "sx" is written as 0.
			Put ( "sx", (int)builder.Sex );
			// Generation is left out while it is 0, its value when SetGeneration was never called;
			// Thirties, for example, writes "gn": 30.
			if ((int)builder.Generation != 0) {
				Put ( "gn", (int)builder.Generation );
			}
			// int.MinValue marks a birth time that was never set, so that key is then omitted.
			if (builder.BirthTime != int.MinValue) {
				Put ( "bt", builder.BirthTime );
			}
			Put ( "oc", builder.Occupation );
			Put ( "pf", builder.Residence );
			Put ( "ac", builder.AccountId );
		}
			
		public enum Sex {
			Male = 1,
			Female = 2
		}
		public enum Generation {
			Tenth = 10,
			Twenties = 20,
			Thirties = 30,
			Forties = 40,
			Fifties = 50,
			Sixties = 60,
			SeventiesOver = 70,            
		}
		public class Builder {

			Sex sex;
			Generation generation;
			int birthTime = int.MinValue;
			string occupation = string.Empty;
			string residence = string.Empty;
			string accountId = string.Empty;
			
			public Builder() {}
			
			public Builder SetSex(Sex sex) {
				this.sex = sex;
				return this;
			}
			public Builder SetGeneration(Generation generation) {
				this.generation = generation;
				return this;
			}
			public Builder SetBirthTime(int birthTime) {
				this.birthTime = birthTime;
				return this;
			}
			public Builder SetOccupation(string occupation) {
				this.occupation = occupation;
				return this;
			}
			public Builder SetResidence(string residence) {
				this.residence = residence;
				return this;
			}
			public Builder SetAccountId(string accountId) {
				this.accountId = accountId;
				return this;
			}

			public Member Build() {
				return new Member(this);
			}

			internal Sex Sex {
				get { return sex; }
			}
			internal Generation Generation {
				get { return generation; }
			}
			internal int BirthTime {
				get { return birthTime; }
			}
			internal string Occupation {
				get { return occupation; }
			}
			internal string Residence {
				get { return residence; }
			}
			internal string AccountId {
				get { return accountId; }
			}
		}
	}
}
