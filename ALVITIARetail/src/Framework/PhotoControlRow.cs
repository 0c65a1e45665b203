/*
 * Wraps a file or shop-asset model in an entry that mirrors it into serializable state and queues
 * save callbacks, and lays out rows of a photo list. Path-based rows show a cached image whose
 * size comes from the parent photo control. Model-based rows take that image path from an entry's
 * model. Deletable rows add a title and delete and paint buttons. Editable and read-only rows
 * split the space below the title between the image and a comment editor or formatted details.
 * Every row measures to a fixed size and ignores the given constraints.
 */
namespace ALVITIA.Framework
{
  using System;
  using System.Threading.Tasks;
  using ALVITIA.DatabaseSchema;
  using ALVITIA.Forms;
  using ALVITIA.Forms.Properties;
  using ALVITIA.Models;
  using ALVITIA.Standard;
  using ALVITIA.Standard.Util;
  using Xamarin.Forms;

  /// <summary>
  /// Pairs one model with the state it exposes as a serializable part and with callbacks that must
  /// run against the model after it is saved.
  /// </summary>
  public sealed class PhotoControlEntry : ISerializableStatePart
  {
    public IFileModel Row { get; }

    /// <summary>
    /// Any nonzero is_deleted value counts as deleted.
    /// </summary>
    public bool IsDeleted => Row.is_deleted != 0;

    private readonly SerializableState _serializable_state = new SerializableState();

    /// <summary>
    /// Pending callbacks; ProcessOnSaveCallbacksAsync drains them.
    /// </summary>
    private readonly AtomicArray<Func<IFileModel, Task>> _on_save_callbacks = new AtomicArray<Func<IFileModel, Task>>();

    public PhotoControlEntry(IFileModel row)
    {
      Row = row;
      // Fills the state at once, so it describes the row before any save or edit happens.
      _updateSerializableState();
    }

    /// <summary>
    /// Stores the row's table name and the model under that name. A row matching neither case
    /// leaves the state as it was.
    /// </summary>
    private void _updateSerializableState()
    {
      switch (Row)
      {
        case ShopAssetModel shop_asset_model:
          _serializable_state.SetValue((SettingsKey)"filemodel_table", (SettingsValue)"shop_asset");
          _serializable_state.SetModel((SettingsKey)"shop_asset", shop_asset_model);
          break;
        case FileModel file_model:
          _serializable_state.SetValue((SettingsKey)"filemodel_table", (SettingsValue)"file");
          _serializable_state.SetModel((SettingsKey)"file", file_model);
          break;
      }
    }

    /// <summary>
    /// Copies the row's current comment into the state. The editable row calls this on each
    /// keystroke, and it also runs after save callbacks.
    /// </summary>
    public void MarkAsChanged()
    {
      _serializable_state.SetValue((SettingsKey)"comment", (SettingsValue)Row.comment);
    }

    /// <summary>
    /// Saves only a dirty row but refreshes the stored model in every case.
    /// </summary>
    public async Task SaveIfNecessaryAsync()
    {
      if (Row.IsDirty)
        await Row.SaveAsync();

      _updateSerializableState();
    }

    /// <summary>
    /// A null callback is dropped.
    /// </summary>
    public void AddOnSaveCallback(Func<IFileModel, Task> value)
    {
      if (value != null)
        _on_save_callbacks.Add(value);
    }

    /// <summary>
    /// Snapshots the queue and clears it before running anything, so each callback runs once.
    /// Callbacks added while these run wait for the next call. They are awaited one after another
    /// with the row. An exception stops the rest, which are already removed.
    /// </summary>
    public async Task ProcessOnSaveCallbacksAsync()
    {
      var on_save_callbacks = _on_save_callbacks.ImmutableArray;
      _on_save_callbacks.Clear();
      if (on_save_callbacks.Length != 0)
      {
        foreach (var action in on_save_callbacks)
          await action(Row);
        // Runs only when at least one callback ran, to record a comment they may have changed.
        MarkAsChanged();
      }
    }

    /// <summary>
    /// Returns the live state instance, so later updates show through it.
    /// </summary>
    SerializableState ISerializableStatePart.GetSerializableState() => _serializable_state;
  }

  /// <summary>
  /// Rows report a pixel size that their OnMeasure returns as is.
  /// </summary>
  public abstract class BasePhotoControlRow : Layout<View>
  {
    public abstract int GetRowWidth();

    public abstract int GetRowHeight();
  }

  /// <summary>
  /// A plain text row with a fixed 100 by 32 size.
  /// </summary>
  public sealed class TextPhotoControlRow : BasePhotoControlRow, ISimplifiedMeasureControl
  {
    private readonly IWindowContext _window_context;

    private readonly TextControl _text;

    public TextControl Text => _text;

    public TextPhotoControlRow(IWindowContext window_context)
    {
      _window_context = window_context;

      _text = new TextControl(window_context);

      Children.Add(_text);
    }

    public override int GetRowWidth() => 100;

    public override int GetRowHeight() => 32;

    protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint) => new SizeRequest(new Size(GetRowWidth(), GetRowHeight()));

    double ISimplifiedMeasureControl.SimplifiedMeasureWidth => 100.0;
    double ISimplifiedMeasureControl.SimplifiedMeasureHeight => GetRowHeight();

    /// <summary>
    /// The text fills the whole allotted rectangle.
    /// </summary>
    protected override void LayoutChildren(double x, double y, double width, double height)
    {
      _text.Layout(new Rectangle(x, y, width, height));
    }
  }

  /// <summary>
  /// Takes the image path from the entry's model.
  /// </summary>
  public abstract class ModelBasedPhotoControlRow : PathBasedPhotoControlRow
  {
    protected readonly PhotoControlEntry _entry;

    public PhotoControlEntry Entry => _entry;

    public IFileModel Row => _entry.Row;

    /// <summary>
    /// The base constructor runs before _entry is assigned, so it only sees the path.
    /// </summary>
    public ModelBasedPhotoControlRow(IPhotoControlRowParent photo_control, IWindowContext window_context, PhotoControlEntry entry) : base(photo_control, window_context, entry.Row.local_file_path)
    {
      _entry = entry;
    }
  }

  /// <summary>
  /// Shows one image from a file path, sized by the parent photo control.
  /// </summary>
  public abstract class PathBasedPhotoControlRow : BasePhotoControlRow, ISimplifiedMeasureControl
  {
    protected readonly IWindowContext _window_context;

    protected readonly IPhotoControlRowParent _photo_control;

    protected readonly CachedImageControl _image;

    protected Wrapper _wrapper => _window_context.Wrapper;

    public PathBasedPhotoControlRow(IPhotoControlRowParent photo_control, IWindowContext window_context, string file_path)
    {
      _window_context = window_context;

      _photo_control = photo_control;

      HorizontalOptions = LayoutOptions.FillAndExpand;
      VerticalOptions = LayoutOptions.FillAndExpand;

      // With no retries, a file that fails to load shows the missing-image placeholder.
      // Downsampling to the view size keeps large photos from decoding at full size.
      _image = new CachedImageControl(window_context)
      {
        Aspect = photo_control.GetImageAspect(),
        Resource = new FileImageResource(file_path),
        ErrorPlaceholderResource = AssetsSyvonex.IMAGE_MISSING,
        DownsampleToViewSize = true,
        RetryCount = 0,
        RetryDelay = 250,
        BitmapOptimizations = true,
      };

      Children.Add(_image);
    }

    public override int GetRowWidth() => _photo_control.GetRowWidth();

    public override int GetRowHeight() => _photo_control.GetRowHeight();

    protected override SizeRequest OnMeasure(double widthConstraint, double heightConstraint) => new SizeRequest(new Size(GetRowWidth(), GetRowHeight()));

    double ISimplifiedMeasureControl.SimplifiedMeasureWidth => GetRowWidth();
    double ISimplifiedMeasureControl.SimplifiedMeasureHeight => GetRowHeight();

    /// <summary>
    /// No-op here; rows with a title override it.
    /// </summary>
    public virtual void SetTitle(string title) { }
  }

  /// <summary>
  /// Adds a bold title and delete and paint buttons, each drawn over a half-transparent box.
  /// </summary>
  public abstract class DeletablePhotoControlRow : ModelBasedPhotoControlRow
  {
    protected readonly TextControl _text_title;

    protected readonly BoxView _button_delete_boxview;

    protected readonly IconButton _button_delete;

    protected readonly BoxView _button_paint_boxview;

    protected readonly IconButton _button_paint;

    public DeletablePhotoControlRow(IPhotoControlRowParent photo_control, IWindowContext window_context, PhotoControlEntry entry) : base(photo_control, window_context, entry)
    {
      _text_title = new TextControl(window_context)
      {
        FontAttributes = FontAttributes.Bold,
        VerticalTextAlignment = TextAlignment.Center,
        LineBreakMode = LineBreakMode.WordWrap,
      };
      _button_delete_boxview = new BoxView
      {
        Color = AppStyle.PageBackgroundColor,
        Opacity = 0.5,
      };
      _button_delete = new IconButton(window_context, true)
      {
        SizeRequest = 28,
        FontIcon = AssetsSyvonex.FONT_ICON_DELETE_RED,
        ClickedCommand = new Command(() =>
        {
          // The dialog shows the translation keys as its text.
          var dialog_params = new ConfirmDialogParameters(window_context)
          {
            Title = "#delete",
            Message = "#photo do you want to delete photo",
            ButtonConfirm = "#yes",
            ButtonCancel = "#no",
            HandleResult = async res =>
            {
              // On confirm the row is only flagged and saved, not removed from storage. A row that
              // is not a Model is hidden without any save.
              if (res)
              {
                if (entry.Row is Model row)
                {
                  row.is_deleted = 1;
                  await row.SaveAsync();
                }
                // Hides this row and takes the entry out of the parent's list when the parent is a
                // PhotoControl.
                DeclarationScope.IsVisible[this] = false;
                (photo_control as PhotoControl)?.Remove(entry);
              }
            },
          };

          Dialogs.OpenConfirmDialog(dialog_params);
        }),
      };
      _button_paint_boxview = new BoxView
      {
        BackgroundColor = AppStyle.PageBackgroundColor,
        Opacity = 0.5,
      };
      _button_paint = new IconButton(window_context, true)
      {
        SizeRequest = 28,
        FontIcon = AssetsSyvonex.FONT_ICON_GESTURE_BLUE,
        ClickedCommand = new Command(() =>
        {
          // Opens the paint dialog on the same model.
          _window_context.GetNavigation().OpenDialog(() => new PhotoPaintDialog(_window_context, entry.Row));
        }),
      };
      // The paint button and its box exist on every platform but are shown only on Android.
      DeclarationScope.IsVisible[_button_paint, _button_paint_boxview] = global::Platform.Is(global::OperatingSystem.ANDROID);

      // Each box is added before its button, so the button draws on top of it.
      Children.Add(_text_title);
      Children.Add(_button_delete_boxview);
      Children.Add(_button_delete);
      Children.Add(_button_paint_boxview);
      Children.Add(_button_paint);
    }

    /// <summary>
    /// The title takes the top 28 units, leaving 38 at the right for the buttons. When the row is
    /// taller than 94, the delete button moves down to 28 so it sits beside the title. When the row
    /// is taller than 94, the paint button goes to 66, otherwise to 28. For a height of 100, delete
    /// sits at 28 and paint at 66.
    /// </summary>
    protected override void LayoutChildren(double x, double y, double width, double height)
    {
      _text_title?.Layout(new Rectangle(x, y, width - 38, 28));
      _button_delete_boxview?.Layout(new Rectangle(x + width - 28, y + (height > 94 ? 28 : 0), 28, 28));
      _button_delete?.Layout(new Rectangle(x + width - 28, y + (height > 94 ? 28 : 0), 28, 28));
      _button_paint_boxview?.Layout(new Rectangle(x + width - 28, y + (height > 94 ? 66 : 28), 28, 28));
      _button_paint?.Layout(new Rectangle(x + width - 28, y + (height > 94 ? 66 : 28), 28, 28));
    }

    public override void SetTitle(string title)
    {
      _text_title.Text = title;
    }
  }

  /// <summary>
  /// Adds a multiline editor whose text is written straight back into the model's comment.
  /// </summary>
  public sealed class EditablePhotoControlRow : DeletablePhotoControlRow
  {
    private readonly TextEditMultilineControl _editor;

    public EditablePhotoControlRow(IPhotoControlRowParent photo_control, IWindowContext window_context, PhotoControlEntry entry) : base(photo_control, window_context, entry)
    {
      _editor = new TextEditMultilineControl(window_context)
      {
        Placeholder = "#comment",
        BackgroundColor = Color.White,
        Text = entry.Row.comment ?? string.Empty,
        TextChangedCommand = new Command<TextChangedEventArgs>((e) =>
        {
          // The model changes on each edit. Persisting it is left to SaveIfNecessaryAsync.
          entry.Row.comment = e.NewTextValue;
          entry.MarkAsChanged();
        }),
      };

      // Inserted first, so the title and buttons from the base constructor draw above it.
      Children.Insert(0, _editor);
    }

    protected override void LayoutChildren(double x, double y, double width, double height)
    {
      // The base places the title and buttons. Image and editor then go 33 below the top, past the
      // 28-high title and a 5-unit gap.
      base.LayoutChildren(x, y, width, height);

      // GetImageWidth is a fraction of the width minus a 10-unit gutter. With width 410 and 0.5,
      // the image is 200 wide and the editor 200 wide, starting at x + 210.
      double image_width = (_photo_control.GetImageWidth() * (width - 10));
      double comment_width = width - image_width - 10;

      _image?.Layout(new Rectangle(x, y + 33, image_width, height - 33));
      _editor?.Layout(new Rectangle(x + image_width + 10, y + 33, comment_width, height - 33));
    }
  }

  /// <summary>
  /// Shows date, user and comment as formatted read-only text beside the image.
  /// </summary>
  public sealed class ReadonlyPhotoControlRow : DeletablePhotoControlRow
  {
    private readonly FormattedTextControl _comment;

    public ReadonlyPhotoControlRow(IPhotoControlRowParent photo_control, IWindowContext window_context, PhotoControlEntry entry) : base(photo_control, window_context, entry)
    {
      _comment = new FormattedTextControl(_window_context)
      {
        VerticalTextAlignment = TextAlignment.Start,
        VerticalOptions = LayoutOptions.Start,
        LineBreakMode = LineBreakMode.WordWrap,
      };

      Children.Add(_comment);

      // The text is built once here, so later changes to the model are not shown.
      var row = _entry.Row;

      var user = _wrapper.Get<UserService>();
      var user_model = row.GetUser();
      var formatted_text = new FormattedString
      {
        Spans =
        {
          new Span
          {
            FontSize = AppStyle.DefaultFontSize,
            Text = "#date: ".Translate(),
            FontAttributes = FontAttributes.Bold,
          },
          new Span
          {
            FontSize = AppStyle.DefaultFontSize,
            Text = $"{row.ctime.FormatLocal()}\r\n\r\n",
          },
          new Span
          {
            FontSize = AppStyle.DefaultFontSize,
            Text = "#user: ".Translate(),
            FontAttributes = FontAttributes.Bold,
          },
          new Span
          {
            FontSize = AppStyle.DefaultFontSize,
            Text = $"{user.FormatUser(user_model, "#unknown user".Translate(), UserFormatType.LONG)}\r\n\r\n",
          },
          new Span
          {
            FontSize = AppStyle.DefaultFontSize,
            Text = "#comment: ".Translate(),
            FontAttributes = FontAttributes.Bold,
          },
        },
      };

      // A blank or whitespace-only comment gets an italic placeholder instead.
      if (!string.IsNullOrWhiteSpace(row.comment))
      {
        formatted_text.Spans.Add(new Span
        {
          FontSize = AppStyle.DefaultFontSize,
          Text = $"{row.comment}\r\n\r\n",
        });
      }
      else
      {
        formatted_text.Spans.Add(new Span
        {
          FontSize = AppStyle.DefaultFontSize,
          Text = "#no comment".Translate() + "\r\n\r\n".Translate(),
          FontAttributes = FontAttributes.Italic,
        });
      }

      _comment.FormattedText = formatted_text;
    }

    protected override void LayoutChildren(double x, double y, double width, double height)
    {
      base.LayoutChildren(x, y, width, height);

      // Same split as the editable row: fraction of width minus 10, then a 10-unit gap.
      double image_width = (_photo_control.GetImageWidth() * (width - 10));
      double comment_width = width - image_width - 10;

      _image?.Layout(new Rectangle(x, y + 33, image_width, height - 33));
      _comment?.Layout(new Rectangle(x + image_width + 10, y + 33, comment_width, height - 33));
    }
  }

  /// <summary>
  /// Shows only the image, filling the whole row, with no title or buttons.
  /// </summary>
  public sealed class OnlyImagePathBasedPhotoControlRow : PathBasedPhotoControlRow
  {
    public OnlyImagePathBasedPhotoControlRow(IPhotoControlRowParent photo_control, IWindowContext window_context, string file_path) : base(photo_control, window_context, file_path) { }

    protected override void LayoutChildren(double x, double y, double width, double height)
    {
      _image?.Layout(new Rectangle(x, y, width, height));
    }
  }
}
