/*
 * Looks up retail product rows by shop, by IMEI or serial, by free-text IMEI search and by the
 * action records they belong to, each starting from the base class's _getSelect query. Some
 * filters run inside the database query and others narrow the already executed result in memory.
 * Shop listings and searches leave out products that have a pickup time. GetByImeiOrFromStock
 * first tries GetByImei and, failing that, builds an unsaved ProductModel from the stock serial
 * and its article, reporting each failure through its out message.
 */
#region Usings

using ALVITIA.AppFramework;
using ALVITIA.Models;
using ALVITIA.Standard;
using ALVITIA.Framework;
using ALVITIA.DatabaseSchema;
using ALVITIA.DatabaseQueries;
using ALVITIA.DataSources;

using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Linq;

#endregion

namespace ALVITIA.Retail
{
	public sealed class ProductService :
		AbstractService<ProductModel>,
		IDivisionFilteredService<ProductModel>
	{
		
		
		/// <summary>
		/// Only the shop filter runs in the query; a server_id of 0 skips the server filter, which
		/// is applied in memory after execution.
		/// </summary>
		public IReadOnlyList<ProductModel> GetByShopID(ServerIdentifier server_id, RowIdentifier shop_id)
		{
			var result = _getSelect().Where( row => row.shop_id == shop_id ).ExecuteQuery();
			
			if( server_id != 0 ) {
				result = result.Where( row => row.server_id == server_id ).ToImmutableArray();
			}
			return result;
		}
		/// <summary>
		/// Gives the division-filtering interface the product column that holds the division id.
		/// </summary>
		string IDivisionFilteredService<ProductModel>._getFieldNameDivisionId()
		{
			return "product_division_id";
		}
		
		public ProductModel GetByImei( ServerIdentifier server_id, string product_imei, bool include_passive = false )
		{	if( string.IsNullOrWhiteSpace(product_imei) ) return null;
			// Matching is exact against the uppercased input, so "ab12" searches for "AB12".
			string product_imei_upper = product_imei?.ToUpperInvariant() ?? String.Empty;
			// The query keeps every match; passive products are only left out below when
			// include_passive is false.
			IEnumerable<ProductModel> result = _getSelect().
			Where(	product => product.server_id == server_id
			&&		product.product_imei == product_imei_upper ).ExecuteQuery();
			if( ! include_passive ) {
				// A product counts as active when its pickup is still unsynced or it has no pickup
				// time at all.
				result = result.Where(product => product._is_pickup_unsynced == 1 || product.product_time_pickup.IsNull());
			}
			// When several rows match, the first row of the executed result is returned.
			return result.FirstOrDefault();
		}
		
		public IReadOnlyList<ProductModel> SearchByImei( ServerIdentifier server_id, string search_term, int limit, bool include_passive = false )
		{
			search_term = search_term ?? string.Empty;
			// For example, "ab12, cd3" gives the terms "ab12" and "cd3"; each one, uppercased,
			// must be contained in the IMEI, so all the terms must match.
			var search_terms = search_term.Split(' ', ',', ';').Where( s => ! string.IsNullOrWhiteSpace(s) ).ToArray();
			var query = _getSelect().Take(limit).Where( product => product.server_id == server_id && product.product_time_pickup.IsNull() );
			foreach( var s in search_terms ) {
				string term_upper = s.ToUpperInvariant();
				query = query.Where( p => p.product_imei.Contains(term_upper) );
			}
			
			if( ! include_passive ) {
				query = query.Where( product => product._is_pickup_unsynced == 1 || product.product_time_pickup.IsNull() );
			}
			// Ranking runs in memory on the executed rows, using the raw terms, with the highest
			// SearchRanking first.
			return query.ExecuteQuery().Sort(SortOrder.Descending, p => p.SearchRanking(search_terms) ).ToImmutableArray();
		}
		
		/// <summary>
		/// For example, server_id 0 with type_product_id 0 returns every product of the shop that
		/// has no pickup time; server and type filters run only when their ids are set.
		/// </summary>
		public IReadOnlyList<ProductModel> GetBy( ServerIdentifier server_id, RowIdentifier shop_id, RowIdentifier type_product_id )
		{
			var result = _getSelect().Where( product => product.shop_id == shop_id ).ExecuteQuery();
			
			if( server_id != 0 ) {
				result = result.Where(product => product.server_id == server_id ).ToImmutableArray();
			}
			if( type_product_id > 0 ) {
				result = result.Where( product => product.type_product_id == type_product_id ).ToImmutableArray();
			}
			result = result.Where(product => product.product_time_pickup.IsNull() ).ToImmutableArray();
			return result;
		}
		
		/// <summary>
		/// This and the following lookups by owner record return the newest stime first.
		/// </summary>
		public IReadOnlyList<ProductModel> GetByAction( ActionModel action )
		{	return _getSelect().Where( product => product.action_id == action.id ).OrderByDescending( product => product.stime ).ExecuteQuery();
		}
		
		public IReadOnlyList<ProductModel> GetByVisitAction( VisitActionModel visit_action )
		{	return _getSelect().Where( product => product.product_visit_action_id == visit_action.id ).OrderByDescending( product => product.stime ).ExecuteQuery();
		}
		
		public IReadOnlyList<ProductModel> GetByRequestAction( RequestActionModel request_action )
		{	return _getSelect().Where( product => product.product_request_action_id == request_action.id ).OrderByDescending( product => product.stime ).ExecuteQuery();
		}
		
		public IReadOnlyList<ProductModel> GetByTicketAction( TicketActionModel ticket_action )
		{	return _getSelect().Where( product => product.product_ticket_action_id == ticket_action.id ).OrderByDescending( product => product.stime ).ExecuteQuery();
		}
		
		public IReadOnlyList<ProductModel> GetByFmsSurveyAction( FmsSurveyActionModel fms_survey_action )
		{	return _getSelect().Where( product => product.product_fms_survey_action_id == fms_survey_action.id ).OrderByDescending( product => product.stime ).ExecuteQuery();
		}
		
		public IReadOnlyList<ProductModel> GetByPostool( PostoolModel postool )
		{	return _getSelect().Where( product => product.postool_id == postool.id ).OrderByDescending( product => product.stime ).ExecuteQuery();
		}
		
		public ProductModel GetByImeiOrFromStock( ServerIdentifier server_id, string product_imei, out string out_error_message )
		{
			out_error_message = null;
			
			if( string.IsNullOrWhiteSpace(product_imei) ) {
				return null;
			}
			
			// The IMEI is uppercased once, so the product lookup, the stock lookup and the new
			// model all use the same form.
			product_imei = product_imei.ToUpperInvariant();
			
			// include_passive is true, so a product that was already picked up still counts as
			// found and stock is not consulted.
			var product = GetByImei(server_id, product_imei, true);
			
			if( product != null ) {
				Log.Debug( "GetByImeiOrFromStock: result from postool table: {0}", product );
				return product;
			}
			
			var serial = Wrapper.Get<StockSerialService>().GetBySerial(product_imei);
			var serial_article = serial?.GetStockArticle();
			
			Log.Debug( "GetByImeiOrFromStock: result from stock: {0}", serial );
			
			if( serial == null ) {
				out_error_message = TranslationExtensions.Translate("#the product with serial {0} could not be found in valteria or stock").Replace( "{0}", product_imei );
				return null;
			}
			
			// The serial's article must belong to the product type table; otherwise it is logged
			// as an error and rejected.
			if( serial_article?.stock_article_ext_table != Tables.GetTableName(typeof(ListTypeProductModel)) ) {
				Log.Error( TranslationExtensions.Translate("#stock_article is not a product") + ": " + product_imei );
				out_error_message = TranslationExtensions.Translate("#stock_article is not a product") + ": " + product_imei;
				return null;
			}
			
			// The model is only built here and not stored: its type comes from the article's ext
			// id and its software from the serial's first property.
			product = new ProductModel( TableInstance.Create(_wrapper,server_id) ){
				product_imei = product_imei,
				type_product_id = serial_article?.stock_article_ext_id ?? 0,
				product_type_product_software_id = serial?.stock_serial_property1_id ?? 0,
			};
			
			var list_type_product = Wrapper.Get<ListTypeProductService>().GetById(product.server_id,product.type_product_id);
			
			// The type must exist and must not be deleted; otherwise the article and serial are
			// sent as JSON through Log.Mail.
			if( product.type_product_id <= 0 || list_type_product == null || list_type_product.is_deleted == 1) {
				Log.Mail( TranslationExtensions.Translate("#the product with serial {0} was found in stock but does not have a valid type").Replace( "{0}", product_imei ) + ": " + new { stock_article = serial_article, stock_serial=serial }.ToJson());
				out_error_message = TranslationExtensions.Translate("#the product with serial {0} was found in stock but does not have a valid type").Replace( "{0}", product_imei );
				return null;
			}
			
			return product;
		}
		
		/// <summary>
		/// Generic listings show only the shop's products that have no pickup time.
		/// </summary>
		protected override DatabaseQuery<ProductModel> FilterNonGenericOptions(DatabaseQuery<ProductModel> ds, ServerIdentifier server_id, RowIdentifier shop_id)
		{
			return ds.Where( row => row.shop_id == shop_id && row.product_time_pickup.IsNull() );
		}
	}

}
