/*
 * Applies a card's star rating as a sprite and a frame texture. Counts above 5 are clamped to 5.
 * Unless the size is Null, the frame is chosen from the clamped count: 5 loads "advance", 4 loads
 * "middle" and anything else loads "normal". For example, 7 stars shows card_star_5 with the
 * advance frame.
 */
using UnityEngine;

public class CardQualityManager : MonoBehaviour
	{
        public UISprite m_pObjQuality;

        public UITexture m_pUTxBackFrame;

        private int maxStarNum = 5;
        private int advanceStarNum = 4;

        public enum IconSize
        {
            Small,
            Middle,
            Null
        }


		public void setCardQuality(int starNum, IconSize iconSize)
		{
            int star = starNum > maxStarNum ? maxStarNum : starNum;
            m_pObjQuality.spriteName = "card_star_" + star;

            // Null stops after the star sprite; Small and Middle load the same frame.
            if (iconSize == IconSize.Null)
            {
                return;
            }

            string path = "Imgs/cardGroup/card_frame_";

            if (star == maxStarNum)
                path += "advance";
            else if (star == advanceStarNum)
                path += "middle";
            else
                path += "normal";


            // The frame is assigned asynchronously once the load callback runs.
            ResourceSystem.Load(path,
                delegate(Object texture)
                {
                    m_pUTxBackFrame.mainTexture = texture as Texture;
                });
		}
	}
