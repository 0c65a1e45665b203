/*
 * Saves database models and state parts into a flat key-value serialization state and rebuilds
 * them later, using entries whose keys are the caller's key plus a fixed suffix. SetModel writes a
 * server id, a row id and a JSON map of property values; GetModel reads them back, loads or
 * creates the row through a service taken from the window context, and reapplies the saved values.
 * SetPart writes the part's assembly-qualified type name, a comma-joined list of value keys and
 * one entry per value; GetPart rebuilds a SerializedState from those entries and constructs the
 * part by reflection. Each Get call must use the same key as its Set call, because both build the
 * same suffixed keys from it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ALVITIA.DatabaseSchema;
using ALVITIA.Standard;

namespace ALVITIA.Forms
{
	public static class SerializationStateExtensions
	{
		/// <summary>
		/// A null model writes 0 for both ids and an empty data string. GetModel reads a row id of
		/// 0 back as null.
		/// </summary>
		public static void SetModel<TModel>(this ISerializationState state, SettingsKey key, TModel model) where TModel : Model
		{
			state.SetValue((SettingsKey)$"{key}_server_id", (SettingsValue)(model?.server_id ?? 0));
			state.SetValue((SettingsKey)$"{key}_id", (SettingsValue)(model?.id ?? 0));
			state.SetValue((SettingsKey)$"{key}_data", (SettingsValue)(model?.GetData().ToDictionarySafe(o => o.Item1, o => o.Item2)?.ToJson() ?? string.Empty));
		}

		/// <summary>
		/// The result is null when no id was stored or when the row can be neither found nor
		/// created.
		/// </summary>
		public static TModel GetModel<TModel, TService>(this IReadOnlySerializationState state, SettingsKey key, IWindowContext window_context) where TModel : Model where TService : BaseTableService<TModel>
		{
			var service = window_context.Wrapper.Get<TService>();
			ServerIdentifier server_id = state.GetValue((SettingsKey)$"{key}_server_id");
			RowIdentifier model_id = state.GetValue((SettingsKey)$"{key}_id");

			Log.Information($"Restore model of service {typeof(TService).Name} with id {model_id} and server_id {server_id}.");

			TModel model;
			// An id of 0 is what SetModel writes for a null model, so no lookup is done.
			if (model_id == 0)
			{
				model = null;
			}
			else if (model_id < ALVITIA.DatabaseSchema.Model.OFFSET_QUEUE_ID_TRANSLATE)
			{
				model = service.GetById(server_id, model_id);
				Log.Information($"Restore model of service {typeof(TService).Name} with id {model_id} and server_id {server_id}: found in database = {!(model == null)}");
			}
			else
			{
				model = service.GetById(server_id, model_id);
				Log.Information($"Restore model of service {typeof(TService).Name} with id {model_id} and server_id {server_id}: found in database = {!(model == null)}");
				if (model == null)
				{
					model = service.CreateModel(server_id, model_id);
					Log.Information($"Restore model of service {typeof(TService).Name} with id {model_id} and server_id {server_id}: created from known id = {!(model == null)}");
				}
			}

			if (model != null)
			{
				var data_json = state.GetValue((SettingsKey)$"{key}_data");
				var data = data_json.Value.FromJson<Dictionary<PropertyNameHash, string>>();
				// Properties are reapplied only when the stored JSON gives a non-empty map.
				if (data != null && data.Any())
				{
					var existing = model.GetData().ToDictionarySafe(o => o.Item1, o => o.Item2);
					// Properties whose hash equals the hash of "primary_key" are skipped, so the
					// loaded or created row keeps the key it already has.
					var primary_key_hash = PropertyNameHashes.GetHash("primary_key");
					foreach (var (prop_hash, value) in data)
					{
						if (prop_hash != primary_key_hash)
						{
							// The column lookup only supplies a readable name for the log and
							// falls back to the hash's own string.
							var prop_label = model.Table.Columns.FirstOrDefault(p => p.Key == (long)prop_hash).Value?.PropertyName ?? prop_hash.ToString();
							// prev_value stays null when the model has no current value for this
							// property. It is used only in the log line.
							existing.TryGetValue(prop_hash, out string prev_value);
							Log.Information($"Restore model of service {typeof(TService).Name} with id {model_id} and server_id {server_id}: set prop {prop_label} from {prev_value} to {value}");
							model.SetPropertyValue(prop_hash, value);
						}
					}
				}
			}

			return model;
		}

		public static void SetPart(this ISerializationState state, SettingsKey key, ISerializableStatePart part)
		{
			// A null part writes nothing and leaves any earlier entries under these keys as they
			// are.
			if (part == null)
			{
				return;
			}

			SerializableState serializable_state = part.GetSerializableState();

			state.SetValue((SettingsKey)$"{key}_part_fulltype", (SettingsValue)part.GetType().AssemblyQualifiedName);
			// GetPart splits this list on commas to find each per-value entry.
			state.SetValue((SettingsKey)$"{key}_part_keys", (SettingsValue)serializable_state.InternalData.Keys.Join(","));
			foreach (var (value_key, value_value) in serializable_state.InternalData)
			{
				state.SetValue((SettingsKey)$"{key}_part_value_{value_key}", (SettingsValue)value_value);
			}
		}

		public static TPart GetPart<TPart>(this IReadOnlySerializationState state, SettingsKey key, IWindowContext window_context) where TPart : class, ISerializableStatePart
		{
			var debug_name = $"Serialized State: Restore of part '{key}'.";

			var wrapper = window_context.Wrapper;

			ISerializableStatePart part = null;
			string assembly_qualified_name = state.GetValue((SettingsKey)$"{key}_part_fulltype");
			if (!string.IsNullOrEmpty(assembly_qualified_name))
			{
				SerializedStateJson reconstructed_state_json = new SerializedStateJson();
				// Empty names are dropped, so an empty key list gives a state with no data.
				foreach (var name in state.GetValue((SettingsKey)$"{key}_part_keys").Value.Split(',', StringSplitOptions.None).Where(s => !string.IsNullOrEmpty(s)))
				{
					string value = state.GetValue((SettingsKey)$"{key}_part_value_{name}");
					reconstructed_state_json.Data.Add(name, value);
				}

				var reconstructed_part_state = SerializedState.FromJsonObject(reconstructed_state_json);

				// The lookup ignores case and returns null instead of throwing when the type
				// cannot be resolved.
				Type part_type = Type.GetType(assembly_qualified_name, false, true);
				if (part_type != null)
				{
					Log.Information($"{debug_name}: succeeded with getting the type object.");

					// A public constructor taking exactly (IWindowContext, SerializedState) is
					// preferred, so the part gets its saved values. Otherwise one taking only
					// IWindowContext is used, and the saved values are not passed.
					var constructor_with_state = part_type.GetConstructors().FirstOrDefault(c =>
					{
						var pars = c.GetParameters();
						if (pars == null)
							return false;

						return pars.Length == 2 && pars[0].ParameterType == typeof(IWindowContext) && pars[1].ParameterType == typeof(SerializedState);
					});

					Func<ISerializableStatePart> constructor_func;
					if (constructor_with_state != null)
					{
						constructor_func = () => constructor_with_state.Invoke(new object[] { window_context, reconstructed_part_state }) as ISerializableStatePart;
					}
					else
					{
						var constructor_without_state = part_type.GetConstructors().FirstOrDefault(c =>
						{
							var pars = c.GetParameters();
							if (pars == null)
								return false;

							return pars.Length == 1 && pars[0].ParameterType == typeof(IWindowContext);
						});
						if (constructor_without_state != null)
						{
							constructor_func = () => constructor_without_state.Invoke(new object[] { window_context }) as ISerializableStatePart;
						}
						else
						{
							constructor_func = null;
						}
					}
					// Logs every public constructor signature of the type to help trace a failed
					// match.
					Log.Information($"{debug_name}: constructors: \n" + part_type.GetConstructors().Select(c => "(" + c.GetParameters().Select(p => $"{p.ParameterType.Name} {p.Name}").Join(", ") + ")").Join(" \n"));

					if (constructor_func != null)
					{
						Log.Information($"{debug_name}: succeeded with building the factory func.");
						// Constructor exceptions are caught and logged, which leaves part null.
						// Reflection wraps them in TargetInvocationException.
						try
						{
							part = constructor_func();
							if (part != null)
							{
								Log.Information($"{debug_name}: succeeded with constructing the part.");
							}
							else
							{
								Log.Fatal($"{debug_name}: failed to construct the part.");
							}
						}
						catch (Exception ex)
						{
							Log.Fatal($"{debug_name}: failed to construct the part: {ex}");
						}
					}
					else
					{
						Log.Fatal($"{debug_name}: failed to build the factory func.");
					}
				}
				else
				{
					Log.Fatal($"{debug_name}: failed to get the type object: part_assembly_qualified_name = " + assembly_qualified_name);
				}
			}

			// If the constructed part is not a TPart, the cast yields null.
			return part as TPart;
		}
	}
}
