/*
 * Stacks photo rows vertically in a Xamarin.Forms layout, headed by a red explanation row that
 * appears when the current shop forbids asset photos. Entries live in a dictionary keyed by local
 * file path. Loading from a service, restoring serialized state and receiving a new photo all pass
 * through `_insertPhoto`, which stores the entry, adds a row, renumbers titles and writes the
 * serializable state. `SaveAsync` and `ApplyAsync` first run each entry's save callbacks and then
 * save or change the models. `_updateVisibility` decides whether the control shows, from the shop
 * flag and whether any photos are held.
 */
using System;
using System.Collections.Generic;
using System.Collections.Immutable;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

using ALVITIA.Forms;
using ALVITIA.Forms.Properties;
using ALVITIA.Models;
using ALVITIA.Standard;
using System.IO;
using ALVITIA.Logging;

namespace ALVITIA.Framework
{
	public sealed class PhotoControl: Xamarin.Forms.Layout<BasePhotoControlRow>, ISimplifiedMeasureControl, IPhotoControlRowParent, ISerializableControl, Forms.Properties.IValidatableView
	{
		public int RowSpacing = 10;
		public int RowBottomPadding = 10;
		public string TitlePrefix = "#photo";
		public bool ShowComments { get; set; } = true;
		/// <summary>
		/// Resolved through the window context on each use. It supplies the device service, the
		/// file services and the main-thread dispatcher.
		/// </summary>
		private global::Wrapper _wrapper => this._window_context.Wrapper;
		private readonly IWindowContext _window_context;
		/// <summary>
		/// Keyed by `local_file_path`. Inserting a second entry with the same path replaces the
		/// stored entry under that key.
		/// </summary>
		private readonly AtomicDictionary<string, PhotoControlEntry> _photos = new AtomicDictionary<string, PhotoControlEntry>();
		private readonly TextPhotoControlRow _photos_prohibited_explanation;

		public PhotoControl(IWindowContext window_context)
		{
			this._window_context = window_context;

			// Added as the first child, so `LayoutChildren` places this row above every photo row.
			// `Clear` does not hide it, since it is not a `ModelBasedPhotoControlRow`.
			this._photos_prohibited_explanation = new TextPhotoControlRow( window_context );

			this._photos_prohibited_explanation.Text.Text 					= "#shop_shop_asset_is_prohibited explanation".Translate();
			this._photos_prohibited_explanation.Text.TextColorNormal 		= Xamarin.Forms.Color.FromHex( "#f43639" );
			this._photos_prohibited_explanation.Text.FontAttributes 		= Xamarin.Forms.FontAttributes.Bold;
			this._photos_prohibited_explanation.Text.FontSize				= AppStyle.DefaultFontSize + 2;

			this.Children.Add( this._photos_prohibited_explanation );

			// No shop is set yet, so the explanation is hidden. With `_hideIfEmpty` true and no
			// photos, the whole control starts hidden.
			this._updateVisibility();
		}

		public void SetTitlePrefixFromXaml( string value )
		{
			this.TitlePrefix = value;
		}

		public int GetRowHeight()
		{
			// Row height is 30% of the page width, truncated: a 400-wide page gives 120.
			return (int)(this._window_context.GetPageBounds().Width * 0.3);
		}

		public int GetRowWidth()
		{
			return this._wrapper.Get<ALVITIA.DeviceInformation.IDeviceService>().ScreenWidth;
		}

		public float GetImageWidth()
		{
			return 0.4f;
		}

		public Xamarin.Forms.Aspect GetImageAspect()
		{
			return Xamarin.Forms.Aspect.AspectFit;
		}

		/// <summary>
		/// Optional. When set, its non-empty result for a row's model is appended in parentheses to
		/// that row's title.
		/// </summary>
		private Func<object, string> _get_label_from_model;

		public void SetLabelFunc( Func<object, string> value )
		{
			this._get_label_from_model = value;
		}

		/// <summary>
		/// Rows fill the full width and are stacked from the top. The offset moves by row height
		/// plus spacing plus padding. With the defaults and two visible rows of height 120, they
		/// sit at y+0 and y+140. Hidden rows get no layout and take no space.
		/// </summary>
		protected override void LayoutChildren(double x, double y, double width, double height)
		{
			int spacing = this.RowSpacing;
			int row_bottom_padding = this.RowBottomPadding;

			int cy = 0;
			foreach( BasePhotoControlRow r in this.Children )
			{
				if( r.IsVisible )
				{
					int h = r.GetRowHeight();

					r.Layout( new Xamarin.Forms.Rectangle( x, y + cy, width, h ) );

					cy += h + spacing + row_bottom_padding;
				}
			}
		}

		/// <summary>
		/// The constraints are ignored. Width is the device screen width, and height is the sum
		/// from `_measureHeight`.
		/// </summary>
		protected override Xamarin.Forms.SizeRequest OnMeasure(double widthConstraint, double heightConstraint)
		{
			return new Xamarin.Forms.SizeRequest( new Xamarin.Forms.Size( this._measureWidth(), this._measureHeight() ) );
		}

		private double _measureWidth()
		{
			 return this.GetRowWidth();
		}

		private double _measureHeight()
		{
			int spacing = this.RowSpacing;
			int row_bottom_padding = this.RowBottomPadding;

			int h = this.GetRowHeight();

			// The height sums only visible children, as `LayoutChildren` advances only for
			// visible rows. Each child adds its row height plus spacing plus padding;
			// with the defaults, that is h + 20.
			return this.Children.Where( c => c.IsVisible ).Sum( c => c.GetRowHeight() + row_bottom_padding + spacing );
		}

		double ISimplifiedMeasureControl.SimplifiedMeasureHeight => this._measureHeight();
		double ISimplifiedMeasureControl.SimplifiedMeasureWidth => this._measureWidth();

		public ImmutableArray<PhotoControlEntry> GetPhotos()
		{
			return this._photos.Values.ToImmutableArray();
		}

		public bool HasPhotos()
		{
			return this._photos.Values.Any();
		}

		/// <summary>
		/// Save callbacks run first, one entry at a time on the caller's context, so each model
		/// holds its callback values before being written. The writes then run on a thread-pool
		/// task, also one after another.
		/// </summary>
		public async Task SaveAsync()
		{
			foreach( PhotoControlEntry p in this._photos.Values )
			{
				await p.ProcessOnSaveCallbacksAsync();
			}

			await Task.Run(
				async () =>
				{
					foreach( PhotoControlEntry e in this._photos.Values )
					{
						await e.SaveIfNecessaryAsync();
					}
				}
			);
		}

		public void SetShowCommentsFromXaml( bool value )
		{
			this.ShowComments = value;
		}

		public void Clear()
		{
			// Sets `IsVisible` to false for all model rows at once through the layout-scope
			// indexer.
			IndexPropertyDictionarySetter_NullableBool lsis = LayoutScope.IsVisible;

			lsis[ this.Children.OfType<ModelBasedPhotoControlRow>().ToArray() ] = false;

			// Rows are hidden rather than removed from `Children`; hidden rows take no place in
			// layout or measuring, are no longer numbered and no longer appear in `_photos`.
			this._photos.Clear();

			// Writes `photo_count` as 0, so a later restore reads no `photo_entry_` parts even if
			// older ones remain in the state.
			this._serializePhotos();
		}

		/// <summary>
		/// A null entry or a model without a file path does nothing. Otherwise the entry is dropped
		/// from the dictionary by its path, and rows in `Children` stay as they are.
		/// </summary>
		public void Remove( PhotoControlEntry entry )
		{
			if( entry == null )
			{
				return;
			}

			string filepath = entry?.Row?.local_file_path;

			if( filepath != null )
			{
				this._photos.Remove( filepath );
			}
		}

		private ShopModel _shop = null;

		public void SetShop( ShopModel shop )
		{
			this._shop = shop;

			this._updateVisibility();
		}

		private void _updateVisibility()
		{
			if( this._shop != null )
			{
				// The explanation row is shown only when the shop flag equals 1.
				LayoutScope.IsVisible[ this._photos_prohibited_explanation ] = (this._shop.shop_shop_asset_is_prohibited == 1);
			}
			else
			{
				LayoutScope.IsVisible[ this._photos_prohibited_explanation ] = false;
			}

			// Emptiness is judged by the dictionary count, not by visible rows.
			bool isEmpty = ( this._photos.Count == 0 );

			bool hide = this._hideIfEmpty && isEmpty;

			// The control stays visible whenever the shop forbids asset photos, even if it is
			// empty, so that the explanation row inside it can be shown.
			bool shop_is_prohibited = (this._shop?.shop_shop_asset_is_prohibited == 1);

			LayoutScope.IsVisible[ this ] = !hide || shop_is_prohibited;
		}

		private bool _hideIfEmpty = true;

		public void SetHideIfEmpty( bool value )
		{
			this._hideIfEmpty = value;

			this._updateVisibility();
		}

		public async Task ApplyAsync<TModel>( Action<TModel> callback ) where TModel: class, IFileModel
		{
			// Wraps the synchronous callback in a function returning a completed task, so both
			// overloads share `_applyAsync`.
			await _applyAsync( ( TModel t ) => {
				callback( t );
				return Task.CompletedTask;
			} );
		}

		public async Task ApplyAsync<TModel>( Func<TModel,Task> callback ) where TModel: class, IFileModel
		{
			await _applyAsync( callback );
		}

		/// <summary>
		/// Only entries whose model is a `TModel` are touched. Each runs its save callbacks before
		/// `callback`, so the callback sees the values they set. The entry is then flagged as
		/// changed.
		/// </summary>
		public async Task _applyAsync<TModel>( Func<TModel,Task> callback ) where TModel: class, IFileModel
		{
			foreach( PhotoControlEntry entry in this._photos.Values )
			{
				if( entry.Row is TModel m )
				{
					await entry.ProcessOnSaveCallbacksAsync();

					await callback( m );
					entry.MarkAsChanged();
				}
			}
		}

		/// <summary>
		/// Queries the service with the predicate. Models without a path are logged, and models
		/// whose file is missing on disk are skipped without a log. The rest are inserted as
		/// read-only rows with a save callback that does nothing.
		/// </summary>
		public void Load<TFileTable,TFileService>( Expression<Func<TFileTable,bool>> pred_expr )
			where TFileTable: ALVITIA.DatabaseSchema.Model, IFileModel
			where TFileService: AbstractService<TFileTable>
		{
			IReadOnlyList<TFileTable> list = this._wrapper.Get<TFileService>().GetBy(pred_expr);

			foreach( TFileTable f in list )
			{
				if( f.local_file_path != null )
				{
					if( System.IO.File.Exists( f.local_file_path ) )
					{
						Log.Debug( "existing photo: " + f.local_file_path );

						PhotoControlEntry e = new PhotoControlEntry(f);
						_insertPhoto(e, false, this._window_context, ( IFileModel f ) => { return Task.CompletedTask; } );
					}
				}
				else
				{
					Log.Debug( "existing photo doesn't have a local file: " + f.ToJson() );
				}
			}
		}

		public void Load( ImmutableArray<PhotoControlEntry> entries )
		{
			foreach( PhotoControlEntry e in entries )
			{
				_insertPhoto(e, false, this._window_context, ( IFileModel f ) => { return Task.CompletedTask; } );
			}
		}

		private void _insertPhoto(PhotoControlEntry entry, bool editable, IWindowContext window_context, Func<IFileModel,Task> on_save_values_callback )
		{
			if( entry == null )
			{
				Log.Fatal( "Cannot insert photo control entry that is null. " + Environment.StackTrace );

				return;
			}

			// `entry.Row` must be non-null here, since its path is dereferenced for the key.
			this._photos[ entry.Row.local_file_path ] = entry;

			entry.AddOnSaveCallback( on_save_values_callback );

			ModelBasedPhotoControlRow row;

			// With comments hidden, the row shows the image only, whatever `editable` is.
			// Otherwise `editable` chooses between an editable and a read-only row.
			if( this.ShowComments )
			{
				if( editable )
				{
					row = new EditablePhotoControlRow(this, window_context, entry);
				}
				else
				{
					row = new ReadonlyPhotoControlRow(this, window_context, entry);
				}
			}
			else
			{
				row = new OnlyImagePhotoControlRow(this, window_context, entry);
			}

			this.Children.Add( row );

			this._updateVisibility();

			// Numbering counts only visible model rows, so rows hidden by `Clear` take no number.
			// Three visible rows get titles ending in 1, 2 and 3, such as "prefix 2 (label):" when
			// a label exists and "prefix 2:" when it does not.
			int i = 0;
			foreach( ModelBasedPhotoControlRow r in this.Children.OfType<ModelBasedPhotoControlRow>() )
			{
				if( r.IsVisible )
				{
					string label = this._get_label_from_model?.Invoke(r.Row) ?? String.Empty;

					if( !String.IsNullOrEmpty(label) )
					{
						r.SetTitle( $"{this.TitlePrefix.Translate()} {i+1} ({label}):" );
					}
					else
					{
						r.SetTitle( $"{this.TitlePrefix.Translate()} {i+1}:" );
					}

					i++;
				}
			}

			this.RecalculateGridTable();

			this._serializePhotos();
		}

		public async Task HandlePhotoAsync<TModel>( ServerIdentifier server_id, PhotoFile photo_file, Action<TModel> initial_values_callback, Func<TModel,Task> on_save_values_callback = null, Func<Task> done_callback = null, bool? is_comment_editable = null  )
			where TModel: class, IFileModel
		{
			await _handlePhotoAsync( server_id, photo_file, initial_values_callback, on_save_values_callback, done_callback, is_comment_editable );
		}

		public async Task HandlePhotoAsync<TModel>( ServerIdentifier server_id, PhotoSavedEventArgs photo_args, Action<TModel> initial_values_callback, Func<TModel,Task> on_save_values_callback = null, Func<Task> done_callback = null, bool? is_comment_editable = null  )
			where TModel: class, IFileModel
		{
			await _handlePhotoAsync( server_id, photo_args, initial_values_callback, on_save_values_callback, done_callback, is_comment_editable );
		}

		private async Task _handlePhotoAsync<TModel>( ServerIdentifier server_id, PhotoSavedEventArgs photo_args, Action<TModel> initial_values_callback, Func<TModel,Task> on_save_values_callback = null, Func<Task> done_callback = null, bool? is_comment_editable = null  )
			where TModel: class, IFileModel
		{
			// Runs on the thread pool. Any exception is logged and reported to the user but not
			// rethrown, so the returned task completes normally.
			await Task.Run(
				async () =>
				{
					try
					{
						// Dispatch is on the exact type. A `TModel` that is neither
						// `ShopAssetModel` nor `FileModel` does nothing, and `done_callback` is
						// not called.
						if( typeof(TModel) == typeof( ShopAssetModel ) )
						{
							await QueueShopAssetHandler.Get(this._window_context,server_id).InsertAssetAsync(
								photo_args,
								f => { initial_values_callback?.Invoke(f as TModel); },
								async ( ShopAssetModel row ) =>
								{
									if( row != null )
									{
										// The insertion changes `Children` and visibility, so it
										// is marshalled to the main thread. Comments are editable
										// unless `is_comment_editable` says otherwise.
										await MainThread.Of( this._wrapper ).InvokeOnMainThreadAsync( async () =>
										{
											PhotoControlEntry e = new PhotoControlEntry(row);

											this._insertPhoto(e, is_comment_editable ?? true, this._window_context, async shop_asset => { await ( on_save_values_callback?.Invoke(shop_asset as TModel) ?? Task.CompletedTask ); } );

											await (done_callback?.Invoke() ?? Task.CompletedTask);
										});
									}
								}
							);
						}
						else if( typeof(TModel) == typeof( FileModel ) )
						{
							await QueueFileHandler.Get(this._window_context, server_id).InsertAssetAsync(
								photo_args,
								file => {
									initial_values_callback?.Invoke(file as TModel);
								},
								async ( FileModel row ) =>
								{
									if( row != null )
									{
										// Same main-thread path as the shop-asset branch. A null
										// `row` from the handler inserts nothing and skips
										// `done_callback`.
										await MainThread.Of( this._wrapper ).InvokeOnMainThreadAsync( async () =>
										{
											PhotoControlEntry e = new PhotoControlEntry(row);

											this._insertPhoto(e, is_comment_editable ?? true, this._window_context, async file => { await ( on_save_values_callback?.Invoke(file as TModel) ?? Task.CompletedTask ); } );

											await ( done_callback?.Invoke() ?? Task.CompletedTask );
										});
									}
								}
							);
						}
					}
					catch( Exception ex )
					{
						Log.Error(ex);

						Log.ReportToUser(ex);
					}
				}
			);
		}

		#region ISerializableControl implementation

		/// <summary>
		/// The control reports no name and no children. Its whole state is the one kept up to date
		/// by `_serializePhotos`.
		/// </summary>
		string ISerializableControl.GetSerializableName()
		{
			return null;
		}

		IEnumerable<Object> ISerializableControl.GetSerializableChildren()
		{
			yield break;
		}

		SerializableState ISerializableControl.GetSerializableState()
		{
			return this._serializable_state;
		}

		Task ISerializableControl.RestoreSerializedStateAsync( SerializedState state )
		{
			List<PhotoControlEntry> photos = new List<PhotoControlEntry>();

			// Parts are read for indexes 0 to count minus 1. A part that throws is logged and
			// skipped, and null parts are dropped, so fewer photos may come back than were
			// counted.
			int restored_photo_count = (int)state.GetValue( "photo_count" );

			for( int i = 0; i < restored_photo_count; i++ )
			{
				try
				{
					PhotoControlEntry pce = state.GetPart<PhotoControlEntry>( $"photo_entry_{i}", this._window_context );

					if( pce != null )
					{
						photos.Add( pce );
					}
				}
				catch( Exception ex )
				{
					Log.Fatal( $"Failed to deserialize photo entry {i} of {restored_photo_count}: {ex}" );
				}
			}

			// Only add those photos are not already present

			var not_already_present = photos.Where( e => this._photos.Values.None( e2 => e2.Row == e.Row ) );

			// Restored entries go through `Load`, so they come back as read-only rows with no save
			// callback.
			this.Load( not_already_present.ToImmutableArray() );

			return Task.CompletedTask;
		}

		private readonly SerializableState _serializable_state = new SerializableState();

		private void _serializePhotos()
		{
			this._serializable_state.SetValue( "photo_count", this._photos.Count.ToString() );

			// Each entry is paired with its position in the dictionary's enumeration, giving keys
			// `photo_entry_0` onward. These match the indexes the restore loop reads.
			foreach( ( int i, PhotoControlEntry e ) in this._photos.Values.Select( (PhotoControlEntry o, int i ) => ( i, o ) ) )
			{
				this._serializable_state.SetPart( $"photo_entry_{i}", e );
			}
		}

		/// <summary>
		/// Entries flagged `IsDeleted` do not count, so a control whose photos are all deleted is
		/// invalid.
		/// </summary>
		bool Forms.Properties.IValidatableView.ComputeIsValid()
		{
			// Asset must contain at least one photo.

			return this._photos.Values.Count( p => !p.IsDeleted ) > 0;
		}

		#endregion
	}
}
