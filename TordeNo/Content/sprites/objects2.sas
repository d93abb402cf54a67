version 1:2
macroSpriteList
bitmap 2:32
filename 23:T:/sprites/objects2.png
/bitmap
macroSprite
Name 2:s0
subSprite 20:0 0 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 2:s1
subSprite 21:32 0 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 2:s2
subSprite 21:64 0 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 2:s3
subSprite 21:96 0 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 2:s4
subSprite 22:128 0 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 2:s5
subSprite 21:160 0 32 8 -16 -8 0 0
/macroSprite
macroSprite
Name 2:s6
subSprite 22:192 0 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 2:s7
subSprite 22:224 0 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 2:s8
subSprite 21:0 48 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 2:s9
subSprite 22:32 48 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 3:s10
subSprite 22:64 48 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 3:s11
subSprite 22:96 48 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 3:s12
subSprite 23:128 48 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 3:s13
subSprite 23:160 48 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 3:s14
subSprite 23:192 48 16 48 -8 -48 0 0
/macroSprite
macroSprite
Name 3:s15
subSprite 23:224 48 16 48 -8 -48 0 0
/macroSprite
macroSprite
Name 3:s16
subSprite 21:0 96 16 48 -8 -48 0 0
/macroSprite
macroSprite
Name 3:s17
subSprite 22:32 96 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 3:s18
subSprite 22:64 96 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 3:s19
subSprite 22:96 96 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 3:s20
subSprite 23:128 96 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 3:s21
subSprite 20:160 96 16 16 0 0 0 0
/macroSprite
macroSprite
Name 3:s22
subSprite 20:192 96 16 16 0 0 0 0
/macroSprite
macroSprite
Name 3:s23
subSprite 20:224 96 16 16 0 0 0 0
/macroSprite
macroSprite
Name 3:s24
subSprite 22:0 144 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 3:s25
subSprite 23:32 144 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 3:s26
subSprite 23:64 144 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 3:s27
subSprite 23:96 144 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 3:s28
subSprite 24:128 144 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 3:s29
subSprite 24:160 144 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 3:s30
subSprite 24:192 144 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 3:s31
subSprite 24:224 144 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 3:s32
subSprite 22:0 192 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 3:s33
subSprite 23:32 192 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 3:s34
subSprite 23:64 192 16 16 -8 -16 0 0
/macroSprite
macroSprite
Name 3:s35
subSprite 23:96 192 16 48 -8 -48 0 0
/macroSprite
macroSprite
Name 3:s36
subSprite 21:128 192 16 16 0 0 0 0
/macroSprite
macroSprite
Name 3:s37
subSprite 24:160 192 16 48 -8 -48 0 0
/macroSprite
macroSprite
Name 3:s38
subSprite 21:192 192 16 16 0 0 0 0
/macroSprite
macroSprite
Name 3:s39
subSprite 24:224 192 16 16 -8 -16 0 0
/macroSprite
/macroSpriteList
seq
name 2:q0
frame 8:10 150 0
frame 8:10 150 0
frame 8:10 150 0
/seq
seq
name 2:q1
frame 10:10 300 256
frame 8:11 300 0
frame 10:10 300 256
frame 8:11 300 0
frame 10:10 300 256
frame 8:11 300 0
frame 10:10 300 256
frame 8:11 300 0
/seq
seq
name 2:q2
frame 10:10 300 256
frame 8:11 300 0
frame 10:10 300 256
frame 8:11 300 0
frame 10:10 300 256
frame 8:11 300 0
frame 10:10 300 256
frame 8:11 300 0
/seq
seq
name 2:q3
frame 9:10 1000 0
/seq
/macroSpriteList
