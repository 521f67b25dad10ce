/*
 * Builds the JSON object that describes one product in the tracking payloads. Callers set values
 * on the fluent Builder, whose setters each return the builder so calls chain. Build passes the
 * builder to the private Item constructor, which copies the values into the inherited key-value
 * map under short keys. String fields are always written and default to empty strings. Numeric
 * fields are written only when set, because the builder uses int.MinValue and double.MinValue to
 * mean unset.
 */
using Nex8Tracking.Internal.Serialize;


namespace Nex8Tracking {
	public sealed class Item: JsonObject {

		/// <summary>
		/// The values are copied into the map, so calling setters on the builder later does not
		/// change an Item that has already been built.
		/// </summary>
		private Item(Builder builder) {
			// A setter called with null stores null, which JsonObject writes as JSON null rather
			// than as an empty string.
			Put("ec1", builder.Category1);
			Put("ec2", builder.Category2);
			Put("ec3", builder.Category3);
			Put("en", builder.Name);
			Put("ew", builder.WebUrl);
			Put("eu", builder.UrlScheme);
			Put("ei", builder.Code);
			Put("es", builder.Sku);
			Put("ee", builder.Explanation);
			Put("ecy", builder.Currency);
			Put("ei1", builder.LargeImageUrl);
			Put("ei2", builder.SmallImageUrl);
			
			// A value equal to the marker cannot be told apart from unset, so
			// SetStock(int.MinValue) leaves "est" out, while SetStock(0) writes "est": 0.
			if (builder.Stock != int.MinValue) {
				Put("est", builder.Stock);
			}
			if (builder.Quantity != int.MinValue) {
				Put("eq", builder.Quantity);
			}
			// Doubles are written in the invariant culture, so SetCostPrice(1.5) gives "ecp": 1.5
			// on any device locale.
			if (builder.CostPrice != double.MinValue) {
				Put("ecp", builder.CostPrice);
			}
			if (builder.UnitPrice != double.MinValue) {
				Put("eup", builder.UnitPrice);
			}
			if (builder.AmountPrice != double.MinValue) {
				Put("ea", builder.AmountPrice);
			}
		}

		public class Builder {
			string category1 = string.Empty;
			string category2 = string.Empty;
			string category3 = string.Empty;
			string name = string.Empty;
			string webUrl = string.Empty;
			string urlScheme = string.Empty;
			string code = string.Empty;
			string sku = string.Empty;
			string explanation = string.Empty;
			string currency = string.Empty;
			string largeImageUrl = string.Empty;
			string smallImageUrl = string.Empty;
			/// <summary>
			/// The Item constructor tests for int.MinValue and double.MinValue as markers meaning
			/// the value was never set.
			/// </summary>
			int stock = int.MinValue;
			int quantity = int.MinValue;
			double costPrice = double.MinValue;
			double unitPrice = double.MinValue;
			double amountPrice = double.MinValue;
			
			public Builder() {}
			
			public Builder SetCategory1(string category1) {
				this.category1 = category1;
				return this;
			}
			public Builder SetCategory2(string category2) {
				this.category2 = category2;
				return this;
			}
			public Builder SetCategory3(string category3) {
				this.category3 = category3;
				return this;
			}
			public Builder SetName(string name) {
				this.name = name;
				return this;
			}
			public Builder SetWebSiteUrl(string webUrl) {
				this.webUrl = webUrl;
				return this;
			}
			public Builder SetAppUrlScheme(string urlScheme) {
				this.urlScheme = urlScheme;
				return this;
			}
			public Builder SetCode(string code) {
				this.code = code;
				return this;
			}
			public Builder SetSku(string sku) {
				this.sku = sku;
				return this;
			}
			public Builder SetExplanation(string explanation) {
				this.explanation = explanation;
				return this;
			}
			public Builder SetCurrency(string currency) {
				this.currency = currency;
				return this;
			}
			public Builder SetLargeImageUrl(string largeImageUrl) {
				this.largeImageUrl = largeImageUrl;
				return this;
			}
			public Builder SetSmallImageUrl(string smallImageUrl) {
				this.smallImageUrl = smallImageUrl;
				return this;
			}
			public Builder SetStock(int stock) {
				this.stock = stock;
				return this;
			}
			public Builder SetQuantity(int quantity) {
				this.quantity = quantity;
				return this;
			}
			public Builder SetAmountPrice(double amountPrice) {
				this.amountPrice = amountPrice;
				return this;
			}
			public Builder SetUnitPrice(double unitPrice) {
				this.unitPrice = unitPrice;
				return this;
			}
			public Builder SetCostPrice(double costPrice) {
				this.costPrice = costPrice;
				return this;
			}

			/// <summary>
			/// Each call creates a new Item from the current values, so one builder can produce
			/// several items, each differing after further setter calls.
			/// </summary>
			public Item Build() {
				return new Item(this);
			}

			/// <summary>
			/// These internal getters let the Item constructor read the values without exposing
			/// them to callers.
			/// </summary>
			internal string Category1 {
				get { return category1; }
			}
			internal string Category2 {
				get { return category2; }
			}
			internal string Category3 {
				get { return category3; }
			}
			internal string Name {
				get { return name; }
			}
			internal string WebUrl {
				get { return webUrl; }
			}
			internal string UrlScheme {
				get { return urlScheme; }
			}
			internal string Code {
				get { return code; }
			}
			internal string Sku {
				get { return sku; }
			}
			internal string Explanation {
				get { return explanation; }
			}
			internal string Currency {
				get { return currency; }
			}
			internal string LargeImageUrl {
				get { return largeImageUrl; }
			}
			internal string SmallImageUrl {
				get { return smallImageUrl; }
			}
			internal int Stock {
				get { return stock; }
			}
			internal int Quantity {
				get { return quantity; }
			}
			internal double CostPrice {
				get { return costPrice; }
			}
			internal double UnitPrice {
				get { return unitPrice; }
			}
			internal double AmountPrice {
				get { return amountPrice; }
			}
		}
	}
}
