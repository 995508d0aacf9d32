/*
 * Shows one news entry parsed from an HTML fragment: a heading, a date, body text and a banner
 * image downloaded from a URL found in the markup. Initialise centres the row within its parent by
 * padding. RunTimeReset matches the row's UrlData against a shared regex and, when the heading
 * changes, starts a coroutine. That coroutine fills the labels, waits a frame for the body to lay
 * out and sets a text-only height, then downloads the image and adds its scaled height.
 * _initHeight accumulates the row height across these steps, and UpdateHeight pushes it to the
 * parent list.
 */
using System.Collections;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class ListItemNewsItemClass : ListItemBaseClass
{
    [SerializeField] protected Text _newsHeadingLabel, _newsDateLabel, _newsBodyLabel;
    [SerializeField] protected Image _newsBannerImageLoader, _newsGlowline;
    [SerializeField] protected VerticalLayoutGroup _newsBodyLayoutGroup;

    private enum ImageLoadedState
    {
        None,
        Loading,
        Loaded
    }

    /// <summary>
    /// Content width in UI units; a row in a wider parent is centred with equal padding on both
    /// sides.
    /// </summary>
    private const float ASPECT_RATIO_16_9_WIDTH = 428;

    private float _initHeight;
    private ImageLoadedState _urlImageState;
    private string _imageURL;
    private Coroutine _newsCoroutine;

    /// <summary>
    /// Four capture groups: 1 is the heading text inside a span, 2 is the image URL in an img tag,
    /// 3 is the timestamp paragraph and 4 is the bodyText paragraph. Singleline lets the dots match
    /// across line breaks.
    /// </summary>
    private static Regex _imagePattern = new Regex("<span.+>(.+)</span>.+?<img.+(https://(?:www.studio|www.koigame|koi-code|koi-test|koi|www.playkoi).example/(?:[0-9A-Za-z_]+|/|.)+?)(?:'|.)[ ]*/?>.+?<p.+?class=.timestamp.>(.+?)</p>.+?<p.+?class=.bodyText.>(.+?)</p>", RegexOptions.Singleline | RegexOptions.IgnoreCase);

    public override void Initialise()
    {
        base.Initialise();

        _urlImageState = ImageLoadedState.None;

        float parentWidth = transform.parent.GetComponent<RectTransform>().rect.width;
        // A 500-wide parent gives (500 - 428) / 2 = 36 on each side, while a 400-wide parent gives
        // a negative value that is clamped to 0.
        int parentPaddingOnEitherSide = Mathf.RoundToInt((parentWidth - ASPECT_RATIO_16_9_WIDTH) * 0.5f);

        if (parentPaddingOnEitherSide < 0)
        {
            parentPaddingOnEitherSide = 0;
        }

        // Parents 428 wide or narrower get 21.4 rounded to 21 units of inner padding on the body
        // instead.
        int smallOrLargePadding = (parentWidth > ASPECT_RATIO_16_9_WIDTH) ? 0 : Mathf.RoundToInt(21.4f);

        GetComponent<VerticalLayoutGroup>().padding.left = parentPaddingOnEitherSide;
        GetComponent<VerticalLayoutGroup>().padding.right = parentPaddingOnEitherSide;

        _newsBodyLayoutGroup.padding.left = smallOrLargePadding;
        _newsBodyLayoutGroup.padding.right = smallOrLargePadding;
    }

    public override void RunTimeReset()
    {
        if (Data != null)
        {
            ListItemDataNewsClass newsMessage = (ListItemDataNewsClass)Data;
            string urlData = newsMessage.UrlData;

            Match newsMatch = _imagePattern.Match(urlData);

            if (newsMatch.Groups.Count == 5)
            {
                // The heading works as a change marker: a new heading reparses everything, while
                // the same heading only retries an image whose state is None.
                if (_newsHeadingLabel.text != newsMatch.Groups[1].Value)
                {
                    // A load still running for the last heading is stopped, so it cannot set its
                    // banner and height on this one.
                    if (_newsCoroutine != null)
                    {
                        StopCoroutine(_newsCoroutine);
                    }
                    _newsCoroutine = StartCoroutine(SetNewsAndImage(newsMatch));
                }
                else if (_urlImageState == ImageLoadedState.None && _imageURL != null)
                {
                    _newsCoroutine = StartCoroutine(LoadImageUrl(_imageURL));
                }
            }
        }
        else
        {
            // Without data, the labels and banner are cleared.
            _newsHeadingLabel.text = null;
            _newsBannerImageLoader.sprite = null;
            _newsDateLabel.text = null;
            _newsBodyLabel.text = null;
        }
    }

    private void UpdateHeight()
    {
        // Sets the row's minimum height to the accumulated value, then has the parent list
        // recompute its own height.
        GetComponent<LayoutElement>().minHeight = _initHeight;
        transform.parent.GetComponent<ListCollectionBaseClass>().AdjustHeight();
    }

    private IEnumerator SetNewsAndImage(Match inNewsMatch)
    {
        //This should be our default height if there is no image
        _initHeight = _newsHeadingLabel.GetComponent<LayoutElement>().minHeight + _newsDateLabel.GetComponent<LayoutElement>().minHeight +
                         _newsGlowline.GetComponent<LayoutElement>().minHeight;

        _newsHeadingLabel.text = inNewsMatch.Groups[1].Value;

        // Line breaks are stripped from the date.
        _newsDateLabel.text = inNewsMatch.Groups[3].Value.Replace("\n", string.Empty);

        _newsBodyLabel.text = inNewsMatch.Groups[4].Value;

        //We need this otherwise the size of the label will not be updated before we try to get it
        yield return new WaitForEndOfFrame();

        // account for text height len too:
        _initHeight += _newsBodyLabel.GetComponent<RectTransform>().rect.height;

        // so this is the new height, assuming no image
        UpdateHeight();

        // make image start to load now too:
        _imageURL = inNewsMatch.Groups[2].Value;

        // The image load runs inside this coroutine, after the text-only height has been applied.
        yield return LoadImageUrl(_imageURL);
    }

    private IEnumerator LoadImageUrl(string inUrl)
    {
        // While the state is Loading, RunTimeReset does not start another load for the same
        // heading.
        _urlImageState = ImageLoadedState.Loading;

        UnityWebRequest www = UnityWebRequest.GetTexture(_imageURL);
        yield return www.Send();

        if (www.isError)
        {
            Debug.Log(www.error);
            // As with a missing texture, the next RunTimeReset with the same heading tries again.
            _urlImageState = ImageLoadedState.None;
        }
        else
        {
            DownloadHandlerTexture downloadTexture = www.downloadHandler as DownloadHandlerTexture;

            Texture2D newsTexture = null;

            if (downloadTexture != null)
            {
                newsTexture = downloadTexture.texture;
            }

            if (newsTexture != null)
            {
                Rect newsTextureRect = new Rect(0.0f, 0.0f, newsTexture.width, newsTexture.height);
                _newsBannerImageLoader.sprite = Sprite.Create(newsTexture, newsTextureRect, Vector2.one * 0.5f);

                float newsPanelWidth = _newsBannerImageLoader.GetComponent<RectTransform>().rect.width;
                // Height scales to the panel width: an 800 x 450 texture in a 400-wide panel gives
                // 400 / 800 * 450 = 225.
                float expectedHeightForTexture = (newsPanelWidth / newsTexture.width) * newsTexture.height;
                _newsBannerImageLoader.GetComponent<LayoutElement>().preferredHeight = expectedHeightForTexture;

                _initHeight += expectedHeightForTexture;

                // add on the image at the end ... again, ugly problemo of retaining the correct 'height' even if the layout isn't updated yet
                UpdateHeight();

                _urlImageState = ImageLoadedState.Loaded;
            }
            else
            {
                // A missing texture resets the state to None, so the next RunTimeReset with the
                // same heading tries the load again.
                _urlImageState = ImageLoadedState.None;
            }
        }
        www.Dispose();
    }
}
