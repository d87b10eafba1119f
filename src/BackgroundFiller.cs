/*
 * Tiles a backdrop sideways with copies of its first child and scrolls them at xSpeed. A tile that
 * passes the right edge jumps behind the leftmost tile, so the strip never shows a gap. The whole
 * strip can also bob vertically, and SetAnimation switches the Spine animation on every tile at
 * once.
 */
using UnityEngine;

namespace Splash
{
    public class BackgroundFiller : MonoBehaviour
    {
        public GameObject m_BaseImg;
        public float baseWidth;
        public int numberOfImg;
        public bool move;
        private float timer;
        [SerializeField]
        private float xSpeed;
        // Start is called before the first frame update
        void Start()
        {
            m_BaseImg = transform.GetChild(0).gameObject;
            // Makes enough tiles to cover a 19.2-unit span with two spare. For example, a
            // baseWidth of 5 gives (int)3.84 + 2 = 5 tiles, the original and four copies.
            // baseWidth must be positive.
            numberOfImg = (int)(19.2f / baseWidth) + 2;
            for(int i = 1; i < numberOfImg; ++i)
            {
                GameObject newBackground = Instantiate(m_BaseImg);
                newBackground.transform.parent = transform;
                newBackground.transform.position = m_BaseImg.transform.position + new Vector3(i * baseWidth, 0, 0);
            }
        }

        // Update is called once per frame
        void Update()
        {
            if(move)
            {
                timer += Time.deltaTime;
                // Bobs between y -0.6 and 0 with a 2-second cycle, and pins x to 0.
                transform.position = new Vector3(0, 0.3f * Mathf.Cos(2 * Mathf.PI * timer / 2) - 0.3f, 0);
            }

            foreach(Transform bg in transform)
            {
                bg.transform.position += new Vector3(xSpeed, 0, 0) * Time.deltaTime;
            }

            foreach(Transform bg in transform)
            {
                // Tests the tile's left edge against 9.6. Such a tile moves to one baseWidth left
                // of the leftmost other tile, which keeps the spacing even. This needs at least
                // two children.
                if(bg.transform.position.x - baseWidth / 2 > 9.6f)
                {
                    float minX = 0;
                    Transform minTransform = null;
                    foreach(Transform bg2 in transform)
                    {
                        if(bg2 == bg)
                            continue;
                        if(minTransform == null || bg2.transform.position.x < minX)
                        {
                            minTransform = bg2;
                            minX = bg2.transform.position.x;
                        }
                    }

                    bg.transform.position = minTransform.transform.position - new Vector3(baseWidth, 0, 0);
                }
            }
        }

        public void SetAnimation(string animName)
        {
            foreach(Transform bg in transform)
            {
                // Every child must carry a SkeletonAnimation, because the component is read
                // without a null check.
                bg.GetComponent<Spine.Unity.SkeletonAnimation>().AnimationName = animName;
            }
        }
    }
}
