/*
 * Stand-in for DyVdvr.dll, the video/audio renderer that DyVdvrAPI.cs (DyPlay) imports:
 * playinit, play, DrawPic, uninit. The real renderer decodes and draws; this one only keeps
 * each channel's state and counts what it is handed, so the control's code runs and a test
 * can see the frames that reached the renderer (DyVdvr_frames).
 * Built by build.sh into bin/libDyVdvr.so; Mono finds it for DllImport("DyVdvr.dll").
 */
#define MAXNO 64

static int inited[MAXNO];
static int frames[MAXNO];   /* play() calls since playinit */

static int ok(int iNo) { return iNo >= 0 && iNo < MAXNO; }

/* 카메라 번호 iNo의 출력 창 설정 */
int playinit(int iNo, void *hWndNewParent, int enable_direct_output, int enable_deinterlace)
{
    if (!ok(iNo)) return 0;
    inited[iNo] = 1;
    __atomic_store_n(&frames[iNo], 0, __ATOMIC_SEQ_CST);
    return 1;
}

/* 한 프레임(비디오/오디오) 받기 */
int play(int iNo, int iType, short iMediaType, const unsigned char *bytData, int iLength, int bInterruption, int iFrame)
{
    if (!ok(iNo) || !inited[iNo] || bytData == 0 || iLength <= 0) return 0;
    __atomic_add_fetch(&frames[iNo], 1, __ATOMIC_SEQ_CST);
    return 1;
}

/* 받은 비디오 그리기 */
void DrawPic(int iNo)
{
}

void uninit(int iNo)
{
    if (ok(iNo)) inited[iNo] = 0;
}

int DyVdvr_frames(int iNo) { return ok(iNo) ? __atomic_load_n(&frames[iNo], __ATOMIC_SEQ_CST) : 0; }
