/*
 * Finds onset peaks in the playing audio by spectral flux. Each frame Update reads audioS's
 * spectrum, and AnalyzeSpectrum stores one sample holding the summed rise of every bin since the
 * last frame. Once thresholdWindowSize samples exist, each frame fills in the threshold and pruned
 * flux of the sample at idxToProcess and marks the sample before it a peak if its pruned flux
 * beats both neighbours. Start must run first, since it sizes the arrays from numSamples.
 */
using System.Collections.Generic;
using UnityEngine;
 

public class SpectralFluxInfo   
{
    public float time;
    public float spectralFlux;
    public float threshold;
    public float prunedSpectralFlux;
    public bool isPeak;
}

public class SpectrumManager : MonoBehaviour
{

    float[] curSpectrum;
    float[] preSpectrum;
    float[] spectrum;
    public AudioSource audioS;

    List<SpectralFluxInfo> spectralFluxSamples = new List<SpectralFluxInfo>();
    public float thresholdMultiplier = 10f;
    public int thresholdWindowSize = 60;
    /// <summary>
    /// Used as the GetSpectrumData array length, which Unity requires to be a power of two from 64
    /// to 8192.
    /// </summary>
    public int numSamples = 1024;
    /// <summary>
    /// First processed as 5 when 60 samples exist; both grow by one a frame, so with the default
    /// window it stays 54 indexes behind the newest sample.
    /// </summary>
    int idxToProcess = 5;

    void Start()
    {
        spectrum = new float[numSamples];
        curSpectrum = new float[numSamples];
        preSpectrum = new float[numSamples];
    }

	void  Update (){
        audioS.GetSpectrumData(spectrum, 0, FFTWindow.BlackmanHarris);
        AnalyzeSpectrum(spectrum, audioS.time);
	}

    public void AnalyzeSpectrum(float[] _spectrum, float _time)
    {
        SetCurSpectrum(_spectrum);
        SpectralFluxInfo info = new SpectralFluxInfo();
        info.time = _time;
       info.spectralFlux = CalculateRectifiedSpectralFlux();
 
       spectralFluxSamples.Add(info);
       if (spectralFluxSamples.Count >= thresholdWindowSize)
       {
           spectralFluxSamples[idxToProcess].threshold = GetFluxThreshold(idxToProcess);
           spectralFluxSamples[idxToProcess].prunedSpectralFlux = GetPrunedSpectralFlux(idxToProcess);

           int _idxToTest = idxToProcess - 1;
           if (IsPeak(_idxToTest))
           {
               spectralFluxSamples[_idxToTest].isPeak = true;
               Debug.Log(Time.frameCount + "     " + 111111);
           }
           idxToProcess++;
       }
    }

    public void SetCurSpectrum(float[] _spectrum)
    {
        // The old current spectrum becomes the previous one before the copy; on the first frame
        // the previous one is all zeros, so the first flux is the whole spectrum's sum.
        curSpectrum.CopyTo(preSpectrum, 0);
        _spectrum.CopyTo(curSpectrum, 0);
    }

    private float CalculateRectifiedSpectralFlux()
    {
        float sum = 0;
        for (int i = 0; i < numSamples; i++)
        {
            sum += Mathf.Max(0, curSpectrum[i] - preSpectrum[i]);
        }
        return sum;
    }

    private float GetFluxThreshold(int _spectralFluxIndex)
    {
        // Averages flux from start up to but not including end, then scales by
        // thresholdMultiplier. Example: index 100 with window 60 averages indexes 70 to 129.
        int start = Mathf.Max(0, _spectralFluxIndex - thresholdWindowSize / 2);
        int end = Mathf.Min(spectralFluxSamples.Count - 1, _spectralFluxIndex + thresholdWindowSize / 2);
        float sum = 0;
        for (int i = start; i < end; i++)
        {
            sum += spectralFluxSamples[i].spectralFlux;
        }
        return sum / (end - start) * thresholdMultiplier;
    }

    private float GetPrunedSpectralFlux(int _spectralFluxIndex)
    {
        return Mathf.Max(0, spectralFluxSamples[_spectralFluxIndex].spectralFlux - spectralFluxSamples[_spectralFluxIndex].threshold);
    }

    private bool IsPeak(int _spectralFluxIndex)
    {
        return spectralFluxSamples[_spectralFluxIndex].prunedSpectralFlux > spectralFluxSamples[_spectralFluxIndex + 1].prunedSpectralFlux &&
               spectralFluxSamples[_spectralFluxIndex].prunedSpectralFlux > spectralFluxSamples[_spectralFluxIndex - 1].prunedSpectralFlux;
    }
}
