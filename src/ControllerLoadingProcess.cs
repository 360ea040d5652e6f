/*
 * Shows loading progress by popping up child objects. Init hides every child at zero scale and
 * keeps its Animator, and RiseRandom sets the "Play" flag on random children until the number
 * raised matches the requested count. The raised count only grows; OnDisable turns the animators
 * off and puts each child back at full scale.
 */
using UnityEngine;
using GameControllers.Core.Controller;
using System;

public class ControllerLoadingProcess : SingletoneViewControllerBase
{
    private Animator[] _animatorsArray;
    /// <summary>
    /// How many animators have "Play" set; it stops growing once it reaches the array length.
    /// </summary>
    private int _risedCount = 0;

    public override void Init()
    {
        base.Init();

        _animatorsArray = new Animator[this.transform.childCount];

        for (int i = 0; i < transform.childCount; i++)
        {
            var child = transform.GetChild(i);
            _animatorsArray[i] = child.GetComponent<Animator>();
            child.localScale = Vector3.zero;
        }
    }

    public void RiseRandom(int count)
    {  
        if (count == _risedCount)
        {
            return;
        }

        // toRise is the shortfall: a count of 5 with 3 raised gives 2 passes. A count below the
        // current total gives a negative shortfall, so no pass runs.
        for(int i = 1, toRise = count - _risedCount; i <= toRise; i++)
        {
            if (_risedCount == _animatorsArray.Length)
            {
                return;
            }

            var rand = UnityEngine.Random.Range(0, _animatorsArray.Length);

            if (!_animatorsArray[rand].GetBool("Play"))
            {
                _animatorsArray[rand].SetBool("Play", true);
                _risedCount++;
            }
            else
            {
                // A random pick that is already raised falls back to the first unraised animator
                // in array order.
                for(int k = 0; k < _animatorsArray.Length; k++)
                {
                    if (!_animatorsArray[k].GetBool("Play"))
                    {
                        _animatorsArray[k].SetBool("Play", true);
                        _risedCount++;
                        break;
                    }

                    if (k == _animatorsArray.Length - 1)
                    {
                        return;
                    }
                }
            }
        }
    }

    void OnDisable()
    {
        for (int i = 0; i < _animatorsArray.Length; i++)
        {
            _animatorsArray[i].enabled = false;
            _animatorsArray[i].transform.localScale = Vector3.one;
        }
    }
}
