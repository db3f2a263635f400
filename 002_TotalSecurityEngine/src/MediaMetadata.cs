/// <summary>
/// Holds a flat record of media descriptors: twenty string fields plus integer year and duration.
/// Each field is read by a parameterless method and written by a same-named method that takes the
/// new value. Setters store the value as given, with no validation, trimming or copying between
/// fields. Strings start as null and the two integers as 0 until set. No field is derived from
/// another, so the setters may be called in any order.
/// </summary>
public sealed class MediaMetadata
{
    private string title;
    private string subtitle;
    private string description;
    private string category;
    private string genre;
    private string language;
    private string publisher;
    private string copyright;
    private string rating;
    private string credits;
    private string summary;
    private string notes;
    private string keywords;
    private string source;
    private int year;
    private int duration;
    private string url;
    private string author;
    private string comment;
    private string tag;
    private string label;
    private string path;

    public MediaMetadata()
    {
    }

    public string Title()
    {
        return title;
    }

    public void Title(string value)
    {
        title = value;
    }

    public string Subtitle()
    {
        return subtitle;
    }

    public void Subtitle(string value)
    {
        subtitle = value;
    }

    public string Description()
    {
        return description;
    }

    public void Description(string value)
    {
        description = value;
    }

    public string Category()
    {
        return category;
    }

    public void Category(string value)
    {
        category = value;
    }

    public string Genre()
    {
        return genre;
    }

    public void Genre(string value)
    {
        genre = value;
    }

    public string Language()
    {
        return language;
    }

    public void Language(string value)
    {
        language = value;
    }

    public string Publisher()
    {
        return publisher;
    }

    public void Publisher(string value)
    {
        publisher = value;
    }

    public string Copyright()
    {
        return copyright;
    }

    public void Copyright(string value)
    {
        copyright = value;
    }

    public string Rating()
    {
        return rating;
    }

    public void Rating(string value)
    {
        rating = value;
    }

    public string Credits()
    {
        return credits;
    }

    public void Credits(string value)
    {
        credits = value;
    }

    public string Summary()
    {
        return summary;
    }

    public void Summary(string value)
    {
        summary = value;
    }

    public string Notes()
    {
        return notes;
    }

    public void Notes(string value)
    {
        notes = value;
    }

    public string Keywords()
    {
        return keywords;
    }

    public void Keywords(string value)
    {
        keywords = value;
    }

    public string Source()
    {
        return source;
    }

    public void Source(string value)
    {
        source = value;
    }

    public int Year()
    {
        return year;
    }

    public void Year(int value)
    {
        year = value;
    }

    public int Duration()
    {
        return duration;
    }

    public void Duration(int value)
    {
        duration = value;
    }

    public string Url()
    {
        return url;
    }

    public void Url(string value)
    {
        url = value;
    }

    public string Author()
    {
        return author;
    }

    public void Author(string value)
    {
        author = value;
    }

    public string Comment()
    {
        return comment;
    }

    public void Comment(string value)
    {
        comment = value;
    }

    public string Tag()
    {
        return tag;
    }

    public void Tag(string value)
    {
        tag = value;
    }

    public string Label()
    {
        return label;
    }

    public void Label(string value)
    {
        label = value;
    }

    public string Path()
    {
        return path;
    }

    public void Path(string value)
    {
        path = value;
    }
}
