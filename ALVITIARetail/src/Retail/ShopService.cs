/*
 * Searches, lists and looks up shop rows through the service's base select query, and groups a
 * shop's open postools, products and materials for the current user. A text search runs an
 * exact-match query first and falls back to a substring query. A coordinate term goes to a
 * bounding-box query ordered by squared distance, and "recent" reads the user's activity records
 * instead. GetPostoolsAndProductsAndMaterials loads the three kinds of rows not yet picked up,
 * keeps the postools the user's divisions allow, and gathers leftover items under passive
 * postools.
 */
using System;
using System.Collections.Immutable;
using System.Linq;
using ALVITIA.DatabaseQueries;
using ALVITIA.DatabaseSchema;
using ALVITIA.Framework;
using ALVITIA.Models;
using ALVITIA.Standard;

namespace ALVITIA.Retail
{
	public sealed class ShopService : ALVITIA.Framework.AbstractService<ShopModel>, ALVITIA.Framework.IServerFilteredService
	{
		public System.Collections.Generic.IReadOnlyList<ShopModel> AllShops(int limit)
		{
			return _getSelect().Take(limit).OrderByDescending(shop => shop.stime).ExecuteQuery();
		}

		/// <summary>
		/// Compares the term as given, untrimmed, with names, address parts including zip, their
		/// ASCII variants and the three ext ids; ext id1 uses plain equality while every other
		/// column goes through EqualsCollateNocase.
		/// </summary>
		private ImmutableArray<ShopModel> _matchExact(string s, int limit)
		{
			return _getSelect().Take(limit).Where(shop =>
				shop.shop_name.EqualsCollateNocase(s)
				|| shop.shop_name_more.EqualsCollateNocase(s)
				|| shop.shop_addr_city.EqualsCollateNocase(s)
				|| shop.shop_addr_zip.EqualsCollateNocase(s)
				|| shop.shop_addr_street.EqualsCollateNocase(s)
				|| shop.shop_addr_street2.EqualsCollateNocase(s)
				|| shop.shop_name_ascii.EqualsCollateNocase(s)
				|| shop.shop_name_more_ascii.EqualsCollateNocase(s)
				|| shop.shop_addr_city_ascii.EqualsCollateNocase(s)
				|| shop.shop_addr_street_ascii.EqualsCollateNocase(s)
				|| shop.shop_addr_street2_ascii.EqualsCollateNocase(s)
				|| shop.shop_ext_id1 == s
				|| shop.shop_ext_id2.EqualsCollateNocase(s)
				|| shop.shop_ext_id3.EqualsCollateNocase(s)
			).ExecuteQuery();
		}

		/// <summary>
		/// Covers fewer columns than _matchExact: zip, the second street line and the ext ids are
		/// left out, so a partial id or postcode finds nothing here.
		/// </summary>
		private ImmutableArray<ShopModel> _matchContained(string s, int limit)
		{
			return _getSelect().Take(limit).Where(shop =>
				shop.shop_name.Contains(s)
				|| shop.shop_name_more.Contains(s)
				|| shop.shop_addr_city.Contains(s)
				|| shop.shop_addr_street.Contains(s)
				|| shop.shop_name_ascii.Contains(s)
				|| shop.shop_name_more_ascii.Contains(s)
				|| shop.shop_addr_city_ascii.Contains(s)
				|| shop.shop_addr_street_ascii.Contains(s)
			).ExecuteQuery();
		}

		/// <summary>
		/// "recent" (the home page's last-shops tile) finds the shops the user worked on lately
		/// (the user's SHOP activity records), latest first. A term that is a position
		/// ("latitude,longitude", PortableLocation.ToShortString) finds
		/// the shops around it. Otherwise: shops whose name, address or ids equal the term (ignoring
		/// case), or else whose name or address holds it, within maxRadius degrees of the center,
		/// nearest first; shops without coordinates come last, and without a center every match
		/// counts, by name.
		/// </summary>
		public ImmutableArray<ShopModel> SearchShop(string search_term, int limit, GeographicCoordinates center, int maxRadius)
		{
			if (search_term == "recent")
			{
				var user_guid = _wrapper.AuthenticationDetails.CurrentUser?.user_guid;
				var type = AppUserActivityType.SHOP.ToString();
				// Activities are taken newest first by stop time and reduced to distinct shop
				// guids before Take, so limit counts shops rather than activities; each guid is
				// loaded with GetRow and missing shops are dropped, so fewer than limit can come
				// back.
				return _wrapper.Get<AppUserActivityService>()
					.GetBy(a => a.app_user_activity_user_guid == user_guid && a.app_user_activity_type == type)
					.OrderByDescending(a => a.app_user_activity_time_stop)
					.Select(a => a.app_user_activity_param_guid_1).Distinct().Take(limit)
					.Select(guid => GetRow(shop => shop.guid == guid)).Where(shop => shop != null)
					.ToImmutableArray();
			}
			// A null term becomes empty; a position needs exactly two comma-separated parts that
			// both parse with the invariant culture, e.g. "48.137, 11.575"; a term like "12,5"
			// also splits into two numbers and is taken as latitude 12, longitude 5.
			var parts = (search_term ?? string.Empty).Split(',');
			if (parts.Length == 2
				&& double.TryParse(parts[0].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var lat)
				&& double.TryParse(parts[1].Trim(), System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out var lng))
			{
				// This branch ignores center and applies its own radius handling.
				return SearchShop(new PortableLocation { Latitude = lat, Longitude = lng }, limit, maxRadius);
			}
			// the page searches as the user types: without an exact match, a part of a name or address finds the shop
			var matches = _matchExact(search_term, limit);
			// An empty or whitespace-only term gets no substring search; the fallback trims the
			// term, while the exact query used it untrimmed.
			if (matches.IsEmpty && !string.IsNullOrWhiteSpace(search_term))
				matches = _matchContained(search_term.Trim(), limit);
			// Without a center no radius filter applies, so every match is returned, sorted by
			// name.
			if (center.IsNull())
			{
				return matches.OrderBy(shop => shop.shop_name).ToImmutableArray();
			}
			// A latitude of exactly 0 counts as having no coordinates; ComputeDistance fills
			// _shop_distance_for_sort for the located shops.
			var located = matches.Where(shop => shop.shop_geo_lat != 0d).ToList();
			foreach (var shop in located)
				shop.ComputeDistance(center);
			// The box compares raw degree differences with maxRadius on each axis, e.g. center
			// 50,8 with maxRadius 1 keeps a shop at 50.6,8.9 but drops one at 51.2,8; shops
			// without coordinates skip the box and are appended after the sorted ones.
			return located
				.Where(shop => Math.Abs(center.Lat - shop.shop_geo_lat) < maxRadius && Math.Abs(center.Lng - shop.shop_geo_lng) < maxRadius)
				.OrderBy(shop => shop._shop_distance_for_sort)
				.Concat(matches.Where(shop => shop.shop_geo_lat == 0d))
				.ToImmutableArray();
		}

		public ImmutableArray<ShopModel> SearchShop(PortableLocation location, int limit, int maxRadius)
		{
			// A radius of 1 or less becomes 1, so the box reaches at least one degree to each
			// side.
			if (maxRadius <= 1) maxRadius = 1;

			// The squared cosine of the latitude scales the longitude difference so the query's
			// distance approximates squared ground distance: at latitude 60 the factor is 0.25, so
			// one degree of longitude weighs a quarter of one degree of latitude.
			double locationLatitudeCosSq = Math.Pow(Math.Cos(Math.PI / 180 * location.Latitude), 2);
			// The database orders by this squared approximation and returns at most 200 rows
			// inside the box; the limit parameter is not applied here.
			var shopsAndDistances 
				= _getSelect()
					.AddCustomColumn("distance", (ShopModel shop) => ((location.Latitude - shop.shop_geo_lat) * (location.Latitude - shop.shop_geo_lat)) + ((location.Longitude - shop.shop_geo_lng)*(location.Longitude - shop.shop_geo_lng)*locationLatitudeCosSq))
					.Where(shop => shop.shop_geo_lat != 0d)
					.Where(shop => Math.Abs(location.Latitude - shop.shop_geo_lat) < maxRadius)
					.Where(shop => Math.Abs(location.Longitude - shop.shop_geo_lng) < maxRadius)
					.Where(shop => shop.shop_geo_lat != 0d)
					.OrderBy("distance")
					.Limit(200)
					.ExecuteQuery();
			
			// Distances are computed again per shop, and the final order comes from
			// _shop_distance_for_sort rather than the query's column.
			foreach(var shop in shopsAndDistances)
				shop.ComputeDistance(GeographicCoordinates.FromDoubles(location.Latitude, location.Longitude));
			
			return shopsAndDistances.OrderBy(s => s._shop_distance_for_sort).ToImmutableArray();
		}

		/// <summary>
		/// Keys are postools; values are the products and materials on them whose pickup time is
		/// null.
		/// </summary>
		public System.Collections.Generic.IReadOnlyDictionary<PostoolModel, (System.Collections.Generic.List<ProductModel>, System.Collections.Generic.List<MaterialModel>)> GetPostoolsAndProductsAndMaterials(ServerIdentifier server_id, RowIdentifier shop_id)
		{
			var result = new System.Collections.Generic.Dictionary<PostoolModel, (System.Collections.Generic.List<ProductModel>, System.Collections.Generic.List<MaterialModel>)>();

			System.Collections.Generic.IEnumerable<PostoolModel> activePostools 
				= Wrapper.Get<PostoolService>().GetByUnfiltered<PostoolModel>(query => query.Where(row => row.shop_id == shop_id)).Where(row => row.postool_time_pickup.IsNull());
			System.Collections.Generic.IEnumerable<ProductModel> activeProducts 
				= Wrapper.Get<ProductService>().GetByUnfiltered<ProductModel>(query => query.Where(row => row.shop_id == shop_id)).Where(row => row.product_time_pickup.IsNull());
			System.Collections.Generic.IEnumerable<MaterialModel> activeMaterials 
				= Wrapper.Get<MaterialService>().GetByUnfiltered<MaterialModel>(query => query.Where(row => row.material_shop_id == shop_id)).Where(row => row.material_time_pickup.IsNull());
			
			// ServerIdentifier.None keeps rows from every server; otherwise all three lists are
			// narrowed to that server, and the same id goes to ShopOwnedPostool and
			// PassivePostool.
			if (server_id != ServerIdentifier.None)
			{
				activePostools = activePostools.Where(row => row.server_id == server_id);
				activeProducts = activeProducts.Where(row => row.server_id == server_id);
				activeMaterials = activeMaterials.Where(row => row.server_id == server_id);
			}

			// Materialised once because each postool below filters them again.
			ImmutableArray<ProductModel> productsImm = activeProducts.ToImmutableArray();
			ImmutableArray<MaterialModel> materialsImm = activeMaterials.ToImmutableArray();

			var user_divisions = _wrapper.AuthenticationDetails.CurrentUser.user_division_ids;

			Log.Debug("GetPostoolsAndProducts: user_division_ids: {0}", user_divisions);

			// The shop-owned postool is appended to the open ones, so it is always checked for
			// visibility.
			foreach (var postool in activePostools.Concat(new[] { PostoolService.ShopOwnedPostool.Get(Wrapper, server_id) }))
			{
				var productsOnThisPostool = productsImm.Where(row => row.postool_id == postool.id);
				var materialsOnThisPostool = materialsImm.Where(row => row.material_postool_id == postool.id);

				bool visible;
				
				// ignore division if user does not have division assignment.
				
				if (user_divisions.Length != 0)
				{
					// With division assignments, a postool shows when a tuple matches its server
					// and the tuple lists no divisions, the postool has division 0, or its
					// division is listed; it also shows when any product or material on it matches
					// the same way. E.g. with tuple (server 3, [7]), a server-3 postool of
					// division 5 shows only if it carries an item of division 7 or 0.
					visible = false;
				
					// device-local
					visible |= postool.id == 0;
					visible |= user_divisions.Tuples.Any(t => postool.server_id == t.Item1 && (t.Item2.Length == 0 || postool.postool_division_id == 0 || postool.postool_division_id.IsAny(t.Item2)));
					foreach(var product in productsOnThisPostool)
						visible |= user_divisions.Tuples.Any(t => product.server_id == t.Item1 && (t.Item2.Length == 0 || product.product_division_id == 0 || product.product_division_id.IsAny(t.Item2)));
					foreach(var material in materialsOnThisPostool)
						visible |= user_divisions.Tuples.Any(t => material.server_id == t.Item1 && (t.Item2.Length == 0 || material.material_division_id == 0 || material.material_division_id.IsAny(t.Item2)));
				}
				else
				{
					visible = true;
				}

				if (visible)
				{
					result[postool] = (productsOnThisPostool.ToList(), materialsOnThisPostool.ToList());
				}
			}

			// Items kept under visible postools; every other loaded item counts as passive below,
			// including items on hidden postools.
			var productsOnActivePostools =
				result
					.SelectMany(l => l.Value.Item1)
					.ToArray();

			var materialsOnActivePostools =
				result
					.SelectMany(l => l.Value.Item2)
					.ToArray();

			// Grouped by postool id so each id yields one passive postool.
			var passives_with_products = productsImm
				.Where(row => productsOnActivePostools.None(p => p.id == row.id))
				.GroupBy(row => row.postool_id)
				.ToArray();
			
			var passives_with_materials = materialsImm
				.Where(row => materialsOnActivePostools.None(p => p.id == row.id))
				.GroupBy(row => row.material_postool_id)
				.ToArray();
			
			// Ids from both groupings are merged and deduplicated, so a postool id with only
			// products or only materials still gets an entry with an empty list for the other
			// kind.
			foreach (var passive_postool_id in passives_with_products.Select(g => g.Key)
				.Concat(passives_with_materials.Select(g => g.Key))
				.Distinct())
			{
				var postool = PostoolService.PassivePostool(Wrapper, server_id, passive_postool_id);
				result[postool] = (passives_with_products.FirstOrDefault(g => g.Key == passive_postool_id)?.ToList() ?? new System.Collections.Generic.List<ProductModel>(),
					passives_with_materials.FirstOrDefault(g => g.Key == passive_postool_id)?.ToList() ?? new System.Collections.Generic.List<MaterialModel>());
			}

			return result;
		}

		/// <summary>
		/// Retrieve shops by DFD id  (a null id is treated as empty)
		/// </summary>
		/// <param name="shop_ext_id1">DFD id</param>
		/// <returns>List of shops</returns>
		public System.Collections.Generic.IReadOnlyList<ShopModel> GetByDfdId(string shop_ext_id1)
		{
			shop_ext_id1 = shop_ext_id1 ?? string.Empty;
			// Every shop with that id comes back; an empty list when none matches.
			return _getSelect()
				.Where(shop => shop.shop_ext_id1 == shop_ext_id1).ExecuteQuery();
		}

		/// <summary>
		/// Retrieve shops by CC id  (a null id is treated as empty)
		/// </summary>
		/// <param name="shop_paceline_id">CC id</param>
		/// <returns>List of shops</returns>
		public System.Collections.Generic.IReadOnlyList<ShopModel> GetByCcId(string shop_paceline_id)
		{
			shop_paceline_id = shop_paceline_id ?? string.Empty;
			return _getSelect()
				.Where(shop => shop.shop_paceline_id == shop_paceline_id).ExecuteQuery();
		}
	}
}
