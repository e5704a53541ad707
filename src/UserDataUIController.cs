/*
 * Fills one row of a user list with names, place, score, colours and an avatar. UpdateView first
 * releases the previous avatar, then, if the model is set, fills the texts and asks SocialManager
 * for the avatar, which arrives later in OnAvatarLoaded. A row uses one of two avatar forms: the
 * avatarTexture widget when it is assigned, otherwise a SpriteRenderer added to
 * avatarTextureObject at load and destroyed on the next clear. Loads for social data other than
 * the current model's are destroyed instead of shown, which matters when rows are reused.
 */
using System;

using UnityEngine;

public class UserDataUIController
    : ListViewElement
{
    #region Fields

    [SerializeField]
    public TextMesh firstNameMesh;

    [SerializeField]
    public TextMesh lastNameMesh;

    [SerializeField]
    public TextMesh placeMesh;

    [SerializeField]
    public TextMesh scoreMesh;

    [SerializeField]
    public SpriteRenderer avatarRenderer;

    [SerializeField]
    public GameObject avatarTextureObject;

    [SerializeField]
    public UITexture avatarTexture;

    [SerializeField]
    public Material avatarMaterial;

    [SerializeField]
    public GameObject userBorder;

    [SerializeField]
    public GameObject championObject;

    [SerializeField]
    public TextMeshColorer[] colorableText;

    [SerializeField]
    public Color[] isUserTextColor;

    [SerializeField]
    public Color[] isNotUserTextColor;

    public UserData model;

    #endregion

    private static String YOU_TEXT = "YOU";

    #region Methods

    public void UpdateView()
    {
        ClearAvatarTexture();
        if (model == null)
        {
            gameObject.SetActive(false);
            return;
        }

        if (firstNameMesh != null)
            firstNameMesh.text = model.firstName;

        if (lastNameMesh != null)
            lastNameMesh.text = model.lastName;

        if (scoreMesh != null)
            scoreMesh.text = model.score.ToString();

        // Place followed by the localized YOU text on the player's own row, and by nothing else on
        // other rows, for example "3. ".
        if (placeMesh != null)
            placeMesh.text = String.Format("{0}. {1}",
                model.place.ToString(),
                (model.isUser ? LanguageManager.GetLangString(YOU_TEXT, false) : String.Empty));

        userBorder.SetActive(model.isUser);

        // colorableText is matched by index with both colour arrays, so each array must be at
        // least as long as colorableText.
        for (Int32 i = 0; i < colorableText.Length; ++i)
        {
            if (colorableText[i] == null)
                continue;

            colorableText[i].color = model.isUser ? isUserTextColor[i] : isNotUserTextColor[i];
        }

        // Champion rows show the champion object instead of the place.
        placeMesh.gameObject.SetActive(!model.isChampion);
        championObject.gameObject.SetActive(model.isChampion);

        gameObject.SetActive(true);
        SocialNetwork.SocialManager.instance.GetAvatarForSocialData(model.socialData, OnAvatarLoaded);
    }

    private void ClearAvatarTexture()
    {
        if (avatarTexture == null)
        {
            if (avatarRenderer != null)
            {
                avatarRenderer.gameObject.SetActive(false);

                // The field is cleared before the component is destroyed so OnAvatarLoaded sees no
                // renderer and adds a new one.
                SpriteRenderer renderer = avatarRenderer;
                avatarRenderer = null;
                DestroyImmediate(renderer);
                Resources.UnloadUnusedAssets();
            }
        }
        else
        {
            if (avatarTexture == null || avatarTexture.mainTexture == null)
                return;

            // Only the texture is destroyed; the widget stays and is hidden until the next avatar
            // arrives.
            Texture texture = avatarTexture.mainTexture;
            avatarTexture.gameObject.SetActive(false);
            Destroy(texture);
            Resources.UnloadUnusedAssets();
        }
    }

    #endregion

    #region Event

    private void OnAvatarLoaded(Texture texture, System.Object metadata)
    {
        if (texture == null)
            return;

        // Like ClearAvatarTexture, a row with a UITexture takes the avatar there.
        if (avatarTexture == null && avatarRenderer == null)
        {
            var socialData = metadata as SocialData;
            // Keeps the texture only if it was requested for this model's social data (the same
            // object) or the model has none; any other texture is destroyed so it is not held in
            // memory.
            if (socialData == null || model == null || (!ReferenceEquals(socialData, model.socialData) && model.socialData != null))
            {
                Destroy(texture);
                Resources.UnloadUnusedAssets();
                return;
            }

            avatarRenderer = avatarTextureObject.AddComponent<SpriteRenderer>();
            avatarRenderer.material = avatarMaterial;
            // The sprite covers the whole texture with its pivot at the centre.
            avatarRenderer.sprite = Sprite.Create(texture as Texture2D, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
            avatarRenderer.gameObject.SetActive(true);
        }
        else
        {
            // Also reached when a renderer from an earlier load still exists and there is no
            // avatarTexture; the null check then discards the new texture.
            var socialData = metadata as SocialData;
            if (avatarTexture == null || socialData == null || model == null || !(socialData.Equals(model.socialData) || model.socialData == null) )
            {
                Destroy(texture);
                Resources.UnloadUnusedAssets();
                return;
            }

            avatarTexture.mainTexture = texture;
            avatarTexture.gameObject.SetActive(true);
        }
    }

    #endregion
}
