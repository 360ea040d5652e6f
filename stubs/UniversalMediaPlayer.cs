// Stand-in for the UniversalMediaPlayer plug-in: plays nothing. Play starts the clip at Path, and while it
// plays each rendering object's renderer shows a texture named after Path; every clip lasts CLIP_SECONDS
// of game time, then a looping clip starts over and any other stops and calls the end-reached listeners.
// An empty Path can't be opened: Play calls the error listeners instead.
using System;
using UnityEngine;

public class UniversalMediaPlayer : MonoBehaviour
{
    private const float CLIP_SECONDS = 10f;

    private Action _endReached;
    private Action _encounteredError;
    private float _playedSeconds;

    public string Path { get; set; }

    public bool Loop { get; set; }

    public GameObject[] RenderingObjects { get; set; }

    public bool IsPlaying { get; private set; }

    public void AddEndReachedEvent(Action listener) => _endReached += listener;

    public void AddEncounteredErrorEvent(Action listener) => _encounteredError += listener;

    public void Play()
    {
        if (string.IsNullOrEmpty(Path))
        {
            _encounteredError?.Invoke();
            return;
        }

        IsPlaying = true;
        _playedSeconds = 0f;
        var frame = new Texture2D(1, 1) { name = Path };
        foreach (var renderingObject in RenderingObjects)
        {
            renderingObject.GetComponent<Renderer>().material.mainTexture = frame;
        }
    }

    public void Stop() => IsPlaying = false;

    public void Release()
    {
        Stop();
        _endReached = null;
        Debug.Log("Media player released");
    }

    private void Update()
    {
        if (!IsPlaying)
        {
            return;
        }

        _playedSeconds += Time.deltaTime;
        if (_playedSeconds >= CLIP_SECONDS - Time.deltaTime / 2)
        {
            _playedSeconds = 0f;
            if (!Loop)
            {
                IsPlaying = false;
                _endReached?.Invoke();
            }
        }
    }
}
